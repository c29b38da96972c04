/// <summary>
/// Version strings for Fody and its Realm and PropertyChanged add-ins, held as constants.
/// </summary>
internal class ProcessedByFody
{
    internal const string FodyVersion = "4.0.2.0";
    internal const string Realm = "4.0.1.0";
    internal const string PropertyChanged = "2.6.0.0";
}
