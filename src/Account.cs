using System;
using System.IO;
using Zenvitor.CommUtilities.Native.Passport;

namespace Zenvitor.ZenneVex
{
    public enum AccountState
    {
        AccountInfo = 0,
        AccountLogin = 1,
        ChangeAccount = 2,
    }

    /// <summary>
    /// The signed-in user, as the passport service tells it.
    /// </summary>
    public static class Account
    {
        /// <summary>
        /// For a change of the paid state; the stand-in passport never changes it.
        /// </summary>
#pragma warning disable CS0067
        public static event EventHandler RegisterStatusMightChanged;
#pragma warning restore CS0067
        public static event EventHandler PassportLoginedStatusChanged;
        public static event EventHandler UserAvatarChanged;

        public static bool IsLogged { get { return Passport.IsLogged; } }

        /// <summary>
        /// True for a paid account.
        /// </summary>
        public static bool IsActived { get { return Passport.IsActivated; } }

        public static string UserID { get; private set; } = "";

        public static string AccountName { get; private set; } = "";

        public static string UserAvatar
        {
            get { return "pack://application:,,,/Resources/Images/user_2x.png"; }
        }

        /// <summary>
        /// The user's own library folder, created on first use; it ends with a separator.
        /// </summary>
        public static string UserTempPath
        {
            get
            {
                string path = string.IsNullOrEmpty(UserID) ? App.MyLibraryPath : App.MyLibraryPath + UserID + @"\";
                Directory.CreateDirectory(path);
                return path;
            }
        }

        /// <summary>
        /// Follows the passport's sign-in messages.
        /// </summary>
        public static void DescribeMessageAvaliable()
        {
            Passport.LoginStatusChanged += OnLoginStatusChanged;
        }

        public static void Initialize()
        {
            UserID = Passport.UserID;
            AccountName = Passport.UserName;
        }

        public static void DisplayAccount(AccountState state)
        {
            if (state == AccountState.ChangeAccount)
            {
                Passport.Logout();
            }
            Passport.ShowAccount();
        }

        public static void CallDisplayPassportPurchase()
        {
            Passport.ShowPurchase();
        }

        private static void OnLoginStatusChanged(object sender, EventArgs e)
        {
            Initialize();
            PassportLoginedStatusChanged?.Invoke(null, EventArgs.Empty);
            UserAvatarChanged?.Invoke(null, EventArgs.Empty);
        }
    }
}
