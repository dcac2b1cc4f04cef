// Stand-in for the table of hidden strings and licence flags that the code reads through LicenseChecker.
// That table is not in the sources and is not to be rebuilt, guessed or decoded.
// - DecryptString(id) returns "_" + id + "_" + token, where token is one random value (a Guid without dashes)
//   drawn once per run. It never returns hidden text, and never a value known in advance, so
//   SetupPanel.ExpectedPassword (the activation code: a purchase check) stays unknown and that check keeps
//   refusing. No id is special-cased.
// - IsLicenseValid(id) always returns false: a licence-check stand-in refuses.
namespace Internal
{
    public static class LicenseChecker
    {
        private static readonly string token = System.Guid.NewGuid().ToString("N");

        public static string DecryptString(int id) => "_" + id + "_" + token;

        public static bool IsLicenseValid(int id) => false;
    }
}
