using Dalvinia.Data;

namespace Dalvinia.Droid
{
    /// <summary>
    /// Signs in with the login an earlier version stored (encrypted email and password in the
    /// shared preferences). The stored values are cleared when the migration starts, so it runs
    /// once; the sign-in needs only the email.
    /// </summary>
    public class UserDataMigrator
    {
        public delegate void MigrationDelegate();
        public delegate void MigrationLoginFinishedDelegate(IResult<User> result);

        public MigrationDelegate MigrationStrated { get; set; }
        public MigrationDelegate MigrationFinished { get; set; }
        public MigrationDelegate MigrationLoginStarted { get; set; }
        public MigrationLoginFinishedDelegate MigrationLoginFinished { get; set; }

        private MainActivity mActivity;

        public UserDataMigrator(MainActivity activity)
        {
            mActivity = activity;
        }

        /// <summary>
        /// True only when a stored login was found and its migration started.
        /// </summary>
        public bool StartMigration()
        {
            string encryptedEmail, encryptedPassword;
            UserExtensions.LoadStoredUserInfo(mActivity, out encryptedEmail, out encryptedPassword);
            if (string.IsNullOrEmpty(encryptedEmail))
                return false;

            Migrate(encryptedEmail);
            return true;
        }

        private async void Migrate(string encryptedEmail)
        {
            if (MigrationStrated != null)
                MigrationStrated();

            string email = KeyStoreManager.Instance.Decrypt(encryptedEmail);
            UserExtensions.ClearUserInfo(mActivity);

            if (MigrationFinished != null)
                MigrationFinished();

            if (MigrationLoginStarted != null)
                MigrationLoginStarted();

            // An email that cannot be decrypted fails without Login, which would clear the local data.
            IResult<User> result = email == null
                ? new LocalResult<User> { Success = false, Error = new LocalError() }
                : await Dalvinia.Login(email);

            if (MigrationLoginFinished != null)
                MigrationLoginFinished(result);
        }
    }
}
