// Stand-in for the AbRegistration library: no registration data exists, so there is no user e-mail.
namespace AbRegistration
{
    public static class AbRegistrationFacade
    {
        public static string GetUserEmail()
        {
            return null;
        }
    }
}
