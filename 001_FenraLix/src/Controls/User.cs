/*
 * Holds a signed-in user's profile values and raises PropertyChanged so bound views refresh when
 * any of them changes. Each setter compares the new value with the stored one (ordinal for
 * strings) and returns early when they match, so assigning the same value raises no event. The
 * event arguments come from the shared instances on the sp alias rather than being built per call.
 * The class also fills the IAccount contract: Username is derived from UserPrincipalName, and
 * Environment and HomeAccountId return fixed values.
 */
using System.ComponentModel;
using Microsoft.Identity.Client;
using FenraLix.Extensions;
using sp = PropertyChangeArgs;

namespace FenraLix.Controls
{
	/// <summary>
	/// Model class for user. Props are being used for identifying user propertys.
	/// </summary>
    public class User : IAccount, INotifyPropertyChanged
    {
		string _displayName;
		string _surname;
		string _givenName;
		string _email;
		string _userPrincipalName;
		string _userId;
		string _userType;
		string _studentCohortFlag;
		bool _onCampusStatus;

		/// <summary>
		/// Display name of the user
		/// </summary>
		public string DisplayName
        {
            get => _displayName;
            set
            {
                // Ordinal comparison is case-sensitive, so changing "Ann" to "ann" counts as a
                // change and notifies, while null to null returns without raising anything.
                if (string.Equals(_displayName, value, System.StringComparison.Ordinal)) return;
                _displayName = value;
                OnPropertyChanged(sp.DisplayName);
            }
        }

		/// <summary>
		/// surname of the user.
		/// </summary>
        public string Surname
        {
            get => _surname;
            set
            {
                if (string.Equals(_surname, value, System.StringComparison.Ordinal)) return;
                _surname = value;
                OnPropertyChanged(sp.Surname);
            }
        }

		/// <summary>
		/// Givenname of the user.
		/// </summary>
        public string GivenName
        {
            get => _givenName;
            set
            {
                if (string.Equals(_givenName, value, System.StringComparison.Ordinal)) return;
                _givenName = value;
                OnPropertyChanged(sp.GivenName);
            }
        }

		/// <summary>
		/// Email of the user
		/// </summary>
        public string Email
        {
            get => _email;
            set
            {
                if (string.Equals(_email, value, System.StringComparison.Ordinal)) return;
                _email = value;
                OnPropertyChanged(sp.Email);
            }
        }

		/// <summary>
		/// UserPrincipalName prop same as the username of the user.
		/// </summary>
        public string UserPrincipalName
        {
            get => _userPrincipalName;
            set
            {
                if (string.Equals(_userPrincipalName, value, System.StringComparison.Ordinal)) return;
                _userPrincipalName = value;
                // Username has no field of its own and reads UserPrincipalName, so bindings on
                // Username only refresh if this setter raises its notification too; Username is
                // raised first, then UserPrincipalName.
                OnPropertyChanged(sp.Username);
                OnPropertyChanged(sp.UserPrincipalName);
            }
        }


        /// <summary>
        /// Display username of the user.
        /// </summary>
        public string Username => UserPrincipalName;
        

		
		/// <summary>
		/// These IAccount members have no setters and return constant values, so they never raise
		/// PropertyChanged.
		/// </summary>
		public string Environment => "";
		public AccountId HomeAccountId => null;

        public string UserId
        {
            get => _userId;
            set
            {
                if (string.Equals(_userId, value, System.StringComparison.Ordinal)) return;
                _userId = value;
                OnPropertyChanged(sp.UserId);
            }
        }

        public string UserType
        {
            get => _userType;
            set
            {
                if (string.Equals(_userType, value, System.StringComparison.Ordinal)) return;
                _userType = value;
                OnPropertyChanged(sp.UserType);
            }
        }

        public string StudentCohortFlag
        {
            get => _studentCohortFlag;
            set
            {
                if (string.Equals(_studentCohortFlag, value, System.StringComparison.Ordinal)) return;
                _studentCohortFlag = value;
                OnPropertyChanged(sp.StudentCohortFlag);
            }
        }

		public bool OnCampusStatus
        {
            get => _onCampusStatus;
            set
            {
                // Booleans compare by value, so setting false on a fresh instance (default false)
                // raises nothing.
                if (_onCampusStatus == value) return;
                _onCampusStatus = value;
                OnPropertyChanged(sp.OnCampusStatus);
            }
        }


        /// <summary>
        /// The field target places the attribute on the event's hidden backing field, so
        /// serializers that honor NonSerialized skip the subscriber list.
        /// </summary>
        [field: System.NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Takes ready-made event arguments instead of a property name, so callers pass the shared
        /// sp instances.
        /// </summary>
        protected void OnPropertyChanged(PropertyChangedEventArgs eventArgs)
        {
            // Copying the delegate to a local means a handler removed on another thread between
            // the null check and the call cannot cause a null dereference.
            var handler = PropertyChanged;
            handler?.Invoke(this, eventArgs);
        }
    }
}
