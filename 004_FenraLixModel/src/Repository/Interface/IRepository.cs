namespace FenraLix.Model.Repository.Interface
{
    /// <summary>
    /// Marks a repository.
    /// </summary>
    public interface IRepository
    {
    }
}
