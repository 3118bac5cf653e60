// Stand-in for the maker's sign-in and purchase service (Zenvitor.CommUtilities.Native.Passport):
// signs in the local user only; no password, no server.
using System;
using System.Windows;

namespace Zenvitor.CommUtilities.Native.Passport
{
    public static class Passport
    {
        public static event EventHandler LoginStatusChanged;

        public static bool IsLogged { get; private set; }

        /// <summary>
        /// Owner window handle given to UIInit; the stand-in's dialogs do not use it.
        /// </summary>
        private static IntPtr Owner { get; set; }

        public static string UserID
        {
            get { return IsLogged ? Environment.UserName : ""; }
        }

        public static string UserName
        {
            get { return IsLogged ? Environment.UserName : ""; }
        }

        /// <summary>
        /// There is no purchase service; no key, setting or date changes this.
        /// </summary>
        public static bool IsActivated
        {
            get { return false; }
        }

        public static void UIInit(IntPtr owner, bool topmost)
        {
            Owner = owner;
        }

        public static void Login()
        {
            IsLogged = true;
            LoginStatusChanged?.Invoke(null, EventArgs.Empty);
        }

        public static void Logout()
        {
            IsLogged = false;
            LoginStatusChanged?.Invoke(null, EventArgs.Empty);
        }

        public static void ShowAccount()
        {
            string user = Environment.UserName;
            if (!IsLogged)
            {
                if (MessageBox.Show("Sign in as " + user + " on this computer?", "Account",
                    MessageBoxButton.YesNo) == MessageBoxResult.Yes)
                {
                    Login();
                }
            }
            else
            {
                if (MessageBox.Show("Signed in as " + user + ". Sign out?", "Account",
                    MessageBoxButton.YesNo) == MessageBoxResult.Yes)
                {
                    Logout();
                }
            }
        }

        public static void ShowPurchase()
        {
            MessageBox.Show("There is no purchase service here; the account stays unpaid.", "Purchase");
        }
    }
}
