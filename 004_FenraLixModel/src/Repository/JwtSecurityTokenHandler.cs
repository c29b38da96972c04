/*
 * Declares an empty internal class with only a parameterless constructor.
 */
using System.Dynamic;
using System.Security.Claims;

namespace FenraLix.Model.Repository
{
    class JwtSecurityTokenHandler
    {
        public JwtSecurityTokenHandler()
        {
        }
    }
}
