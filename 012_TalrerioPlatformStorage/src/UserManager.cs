/*
 * A process-wide singleton holds the current user id and the settings objects built once in its
 * private constructor, and caches product settings by product id. Login records the id on itself
 * and on the settings IO object and reports success; Logout clears only the id held here. The
 * registration class wraps the shared UserSettings.Default store: each Get reads one field, each
 * Update writes that field and saves the store at once, and change notifications raised by the
 * store are passed on to its own PropertyChanged subscribers.
 */
using Talrerio.Platform.Devices;
using Talrerio.Platform.Storage.UserSettings;
using Talrerio.Platform.Storage;
using log4net;
using System.Collections.Generic;
using System.ComponentModel;

namespace Talrerio.Platform.Storage
{
    public class UserManager
    {
        /// <summary>
        /// Marked volatile so a thread that reads the field outside the lock sees either null or a
        /// fully constructed instance.
        /// </summary>
        private static volatile UserManager instance;
        private static object syncRoot = new object();

        public static UserManager Instance
        {
            get
            {
                // Double-checked locking: the outer test skips the lock once the instance exists,
                // and the inner test stops two threads that both saw null from each building an
                // instance.
                if (instance == null)
                {
                    lock (syncRoot)
                    {
                        if (instance == null)
                        {
                            instance = new UserManager();
                        }
                    }
                }
                return instance;
            }
        }

        /// <summary>
        /// Null until the first Login, and an empty string after Logout.
        /// </summary>
        public string CurrentUser { get; private set; }

        public IUserSettingsIO UserSettingsIO { get; private set; }
        public ISuperXFiUserSettings SuperXFiSettings { get; private set; }
        public IChoreographerUserSettings ChoreographerSettings { get; private set; }
        public IUserRegistrationInfo RegistrationInfo { get; private set; }

        /// <summary>
        /// Always returns true. Writing UserSettingsIO.UserId relies on the constructor having set
        /// UserSettingsIO, which reaching this object through Instance ensures.
        /// </summary>
        public bool Login(string userId, string password)
        {
            this.CurrentUser = userId;
            this.UserSettingsIO.UserId = userId;
            return true;
        }

        public bool Logout()
        {
            // UserSettingsIO.UserId keeps the id from the last Login.
            this.CurrentUser = string.Empty;
            return true;
        }

        /// <summary>
        /// Entries are never removed, so a given id maps to the same ProductSettings object for the
        /// life of the process.
        /// </summary>
        private Dictionary<string, ProductSettings> productCodeToProductSettingsDict = new Dictionary<string, ProductSettings>();

        /// <summary>
        /// Private, so Instance is the only way to get a UserManager, and these four objects are
        /// created once and then only read through the properties.
        /// </summary>
        private UserManager()
        {
            this.UserSettingsIO = new SettingsBasedOnUserConfig();
            this.ChoreographerSettings = new ChoreographerUserSettings();
            this.RegistrationInfo = new UserRegistrationInfo();
            this.SuperXFiSettings = new SuperXFiUserSettings();
        }

        /// <summary>
        /// Null or empty ids return null and are never cached. Otherwise the first call for "A"
        /// builds ProductSettings("A") and stores it, and every later call for "A" returns that
        /// same object.
        /// </summary>
        public ProductSettings GetProductSettings(string productId)
        {
            if (string.IsNullOrEmpty(productId))
            {
                return null;
            }
            if (productCodeToProductSettingsDict.ContainsKey(productId))
            {
                return productCodeToProductSettingsDict[productId];
            }
            var settings = new ProductSettings(productId);
            this.productCodeToProductSettingsDict[productId] = settings;
            return settings;
        }
    }

    public class UserRegistrationInfo : IUserRegistrationInfo
    {
        public string UserId { get; set; }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// The subscription goes to the shared store, so every UserRegistrationInfo sees changes
        /// made through any other instance; the handler passes sender and arguments through
        /// unchanged.
        /// </summary>
        public UserRegistrationInfo()
        {
            UserSettings.UserSettings.Default.PropertyChanged += OnPropertyChanged;
        }

        private void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            PropertyChanged?.Invoke(sender, e);
        }

        public void Save()
        {
            UserSettings.UserSettings.Default.Save();
        }

        public void Reset()
        {
            UserSettings.UserSettings.Default.Reset();
        }

        public string GetAccessToken()
        {
            return UserSettings.UserSettings.Default.AccessToken;
        }

        /// <summary>
        /// Each Update method saves right after its write, so the new value persists without a
        /// separate call to Save.
        /// </summary>
        public void UpdateAccessToken(string token)
        {
            UserSettings.UserSettings.Default.AccessToken = token;
            UserSettings.UserSettings.Default.Save();
        }

        public string GetFirstName()
        {
            return UserSettings.UserSettings.Default.FirstName;
        }

        public void UpdateFirstName(string fName)
        {
            UserSettings.UserSettings.Default.FirstName = fName;
            UserSettings.UserSettings.Default.Save();
        }

        public string GetLastName()
        {
            return UserSettings.UserSettings.Default.LastName;
        }

        public void UpdateLastName(string lName)
        {
            UserSettings.UserSettings.Default.LastName = lName;
            UserSettings.UserSettings.Default.Save();

        }

        public string GetUserEmail()
        {
            return UserSettings.UserSettings.Default.Email;
        }

        public void UpdateUserEmail(string email)
        {
            UserSettings.UserSettings.Default.Email = email;
            UserSettings.UserSettings.Default.Save();
        }

        public string GetBirthMonth()
        {
            return UserSettings.UserSettings.Default.BirthMonth;
        }

        public void UpdateBirthMonth(string month)
        {
            UserSettings.UserSettings.Default.BirthMonth = month;
            UserSettings.UserSettings.Default.Save();

        }

        public string GetBirthYear()
        {
            return UserSettings.UserSettings.Default.BirthYear;
        }


        public void UpdateBirthYear(string year)
        {
            UserSettings.UserSettings.Default.BirthYear = year;
            UserSettings.UserSettings.Default.Save();

        }

        public bool GetLiketoReceiveNews()
        {
            return UserSettings.UserSettings.Default.LiketoReceiveNews;
        }

        public void UpdateLiketoReceiveNews(bool islike)
        {
            UserSettings.UserSettings.Default.LiketoReceiveNews = islike;
            UserSettings.UserSettings.Default.Save();
        }

        public string GetCountry()
        {
            return UserSettings.UserSettings.Default.UserCountry;
        }

        public void UpdateCountry(string country)
        {
            UserSettings.UserSettings.Default.UserCountry = country;
            UserSettings.UserSettings.Default.Save();
        }

        /// <summary>
        /// The signed-in flag lives in the store's UserState field.
        /// </summary>
        public bool GetSignedInState()
        {
            return UserSettings.UserSettings.Default.UserState;
        }

        public void UpdateSignedInState(bool isSignedIn)
        {
            UserSettings.UserSettings.Default.UserState = isSignedIn;
            UserSettings.UserSettings.Default.Save();
        }

        /// <summary>
        /// Returns whatever flag was last passed to UpdateLoginWay and saved.
        /// </summary>
        public bool GetLoginWay()
        {
            return UserSettings.UserSettings.Default.LoginWay;
        }

        public void UpdateLoginWay(bool isFacebook)
        {
            UserSettings.UserSettings.Default.LoginWay = isFacebook;
            UserSettings.UserSettings.Default.Save();
        }
    }
}
