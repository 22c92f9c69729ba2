/*
 * Holds the current player's login and session state in public mutable fields. The three
 * credential setters fill the same fields from a platform ID, instance, kingdom name, partner,
 * channel and generated password, differing only in the LoginSource they record; none of them
 * touch MasterId, the session IDs, EMail or the partner tracking ID. ResetAccountData puts every
 * field back to its initial value.
 */
namespace Belvevik.Kotr.Model.Platform
{
    public class UserAccount
    {
        public enum ClientPlatform
        {
            DesktopBrowser,
            iOS,
            GooglePlay,
            Amazon,
            WindowsUniversal,
            Facebook,
            OSX,
            Unkown
        }

		/// <summary>
		/// Stored as a plain int in AquisitionPartnerID, so the numeric values matter.
		/// </summary>
		public enum PartnerID
		{
		   none = -1,
           kabam = 10,
		   other = 99999
		}

        /// <summary>
        /// Recorded in LoginSource through ToString, so the stored text is the member name exactly,
        /// e.g. game_center.
        /// </summary>
        public enum LoginSources
        {
            apple,
            game_center,
            google_plus,
            android
        }

		public string MasterId = string.Empty;
	    public string MasterSessionId = string.Empty;
        public int InstanceId = 0;
        public string InstanceAccountId = string.Empty;
        public string GameSessionId = string.Empty;

		public string EMail = string.Empty;
		public string UserName = string.Empty;
		public string Password = string.Empty;
		public string LoginSource = string.Empty;
		public string SourceChannel = string.Empty;

        public int AquisitionPartnerID = (int)PartnerID.none;
        public string AquisitionPartnerTrackingID = string.Empty;
		public string ExtraUserName = string.Empty;

        public ClientPlatform LoginClientPlatform = ClientPlatform.DesktopBrowser;

        /// <summary>
        /// Casts the enum to its number, so PartnerID.none stores -1.
        /// </summary>
        public void SetAquisitionPartnerDetails( PartnerID partner, string partnerTrackingID ) {
            AquisitionPartnerID = (int)partner;
            AquisitionPartnerTrackingID = partnerTrackingID;
        }

        /// <summary>
        /// ExtraUserName receives the platform ID while UserName receives the kingdom name.
        /// </summary>
        public void SetGameCenterCredentials(string GameCenterID, int instanceID, string kingdomName,
            string aquisitionPartnerName ,string publishChannel, int aquisitionPartnerID, string generatedPassword, ClientPlatform clientPlatform)
        {
            ExtraUserName = GameCenterID;
            InstanceId = instanceID;
            UserName = kingdomName;
            // Joined with an underscore: partner "web" and channel "store" give "web_store"; a
            // null part becomes empty, leaving e.g. "_store".
            SourceChannel = aquisitionPartnerName + "_" + publishChannel;
            AquisitionPartnerID = aquisitionPartnerID;
            Password = generatedPassword;
            LoginSource = LoginSources.game_center.ToString();
            LoginClientPlatform = clientPlatform;
        }

        /// <summary>
        /// Must stay in step with the field initializers above so that a reset account matches a
        /// newly created one.
        /// </summary>
        public void ResetAccountData()
        {
            MasterId = string.Empty;
            MasterSessionId = string.Empty;
            InstanceId = 0;
            InstanceAccountId = string.Empty;
            GameSessionId = string.Empty;

            EMail = string.Empty;
            UserName = string.Empty;
            Password = string.Empty;
            LoginSource = string.Empty;
            SourceChannel = string.Empty;

            AquisitionPartnerID = (int)PartnerID.none;
            AquisitionPartnerTrackingID = string.Empty;

            ExtraUserName = string.Empty;

            LoginClientPlatform = ClientPlatform.DesktopBrowser;

        }

        public void SetGooglePlusCredentials(string GooglePlusID, int instanceID, string kingdomName,
            string aquisitionPartnerName, string publishChannel, int aquisitionPartnerID, string generatedPassword, ClientPlatform clientPlatform)
        {
            ExtraUserName = GooglePlusID;
            InstanceId = instanceID;
            UserName = kingdomName;
            SourceChannel = aquisitionPartnerName + "_" + publishChannel;
           AquisitionPartnerID = aquisitionPartnerID;
            Password = generatedPassword;
            LoginSource = LoginSources.google_plus.ToString();
            LoginClientPlatform = clientPlatform;
        }

        /// <summary>
        /// Same as the other setters, but the caller chooses the LoginSource.
        /// </summary>
        public void SetGenericCredentialsForMobile(string uniqueID, int instanceID, string kingdomName,
            string aquisitionPartnerName, string publishChannel, int aquisitionPartnerID, string generatedPassword, ClientPlatform clientPlatform, 
            LoginSources loginSource)
        {
            ExtraUserName = uniqueID;
            InstanceId = instanceID;
            UserName = kingdomName;
            SourceChannel = aquisitionPartnerName + "_" + publishChannel;
            AquisitionPartnerID = aquisitionPartnerID;
            Password = generatedPassword;
            LoginSource = loginSource.ToString();
            LoginClientPlatform = clientPlatform;
        }
    }
}
