using Google.Apis.Auth.OAuth2;
using Google.Apis.Calendar.v3;
using Google.Apis.Gmail.v1;
using Google.Apis.Http;
using Google.Apis.Tasks.v1;
using Google.Apis.Services;
using Google.Apis.Util;
using Google.Apis.Util.Store;
using Google.Contacts;
using GM.Sync;
using GM.Sync.Settings;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.IO;
using System.Security.Cryptography.X509Certificates;
using Google.GData.Client;
using Google.GData.Extensions;
using Google.GData.Contacts;

namespace GoogleAdapterNS
{
    /// <summary>
    /// Connector to a Google account.
    /// </summary>
    public class GoogleConnector
    {
        /// <summary>
        /// Last error from Google
        /// </summary>
        public string LastError;

        
        private static log4net.ILog log = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
        static string[] Scopes = new string[] { 
            CalendarService.Scope.Calendar,
             TasksService.Scope.Tasks,
             "https://www.google.com/m8/feeds",
            GmailService.Scope.GmailModify,
            "https://www.googleapis.com/auth/userinfo.profile",
        };

        private GmailService gmailService = null;
        private CalendarService calendarService = null;
        private TasksService tasksService = null;
        ContactsRequest contactRequest = null;
        IConfigurableHttpClientInitializer credential;


        GlobalOptions GO { get; set; }
        static string ApplicationName = "LorroRia AGSync";

        /// <summary>
        /// The name of the module this Google connector is connected to 
        /// </summary>
        public string ModuleName;

        /// <summary>
        /// The root label for the connection
        /// </summary>
        public Google.Apis.Gmail.v1.Data.Label MailLabel = null;
        /// <summary>
        /// A string list containing all the Google label ids for the connection
        /// </summary>
        public StringList LabelIdsList = null;
        /// <summary>
        /// Query string for a Google connection
        /// </summary>
        public string LabelQuery = null;


        /// <summary>
        /// Last Calender ID for the connection
        /// </summary>
        public string LastCalendarId = null;
        /// <summary>
        /// Last Group ID for the connection
        /// </summary>
        public string LastGroupId = null;
        /// <summary>
        /// Last Task list ID for the connection
        /// </summary>
        public string LastTaskListId = null;

        /// <summary>
        /// Google Label IDs (mailboxes/labels)
        /// </summary>
        public Google.Apis.Util.Repeatable<string> LabelIds = null;

        /// <summary>
        /// The root folder path for the connection
        /// </summary>
        public StringList RootFolderPath = null;

        /// <summary>
        /// Create a Google connector.
        /// </summary>
        /// <param name="serviceAccountEmail">Service account email address</param>
        /// <param name="p12CertPath">Absolute or relative path + file name to the certificate</param>
        /// <param name="userEmail">Email address of the account being accessed.</param>
        /// <param name="go">GlobalOptions this connector uses</param>
        public GoogleConnector(string serviceAccountEmail, string p12CertPath, string userEmail, GlobalOptions go = null)
        {
            if (go == null)
            {
                go = GlobalOptions.SharedInstance;
            }
            GO = go;
            if (!Path.IsPathRooted(p12CertPath))
            {
                p12CertPath = GO.ResolveSyncDataPath(p12CertPath);
            }
            ServiceAccountEmail = serviceAccountEmail;
            P12CertificatePath = p12CertPath;
            UserEmail = userEmail;
            gmailService = null;
            LastError = "";
        }

        /// <summary>
        /// Google service account email
        /// </summary>
        public string ServiceAccountEmail { get; set; }
        /// <summary>
        /// Absolute path to the p12 service account certificate
        /// </summary>
        public string P12CertificatePath { get; set; }
        /// <summary>
        /// Email address of the account being accessed
        /// </summary>
        public string UserEmail { get; set; }


        /// <summary>
        /// Gmail API service instance
        /// </summary>
        public GmailService GmailSvc
        {
            get
            {
                return gmailService;
            }
        }

        /// <summary>
        /// Google calendar API service instance
        /// </summary>
        public CalendarService CalendarSvc
        {
            get
            {
                return calendarService;
            }
        }

        /// <summary>
        /// Google tasks API service instance
        /// </summary>
        public TasksService TasksSvc
        {
            get
            {
                return tasksService;
            }
        }

        /// <summary>
        /// Settings for the Google connection
        /// </summary>
        public GoogleConnectionSettings ConnectionSettings { get; set; }

        /// <summary>
        /// Google contact API service instance
        /// </summary>
        public ContactsRequest ContactSvc
        {
            get
            {
                return contactRequest;
            }
        }

        /// <summary>
        /// Connect to the Google account specified.
        /// </summary>
        public Boolean Connect()
        {
            if (this.gmailService == null)
            {
                try
                {

                    // A service account email equal to the user email, or a .json file, selects
                    // the OAuth client-secret flow; any other case loads the file as a p12
                    // service-account certificate.
                    if ((ConnectionSettings.GoogleServiceAccountEmail == UserEmail) || (Path.GetExtension(P12CertificatePath) == ".json"))
                    {
                        using (FileStream secretsStream = new FileStream(P12CertificatePath, FileMode.Open, FileAccess.Read))
                        {
                            // The token cache sits beside the secrets file, one folder per
                            // account, so each account keeps its own cached consent.
                            String credPath = Path.Combine(Path.GetDirectoryName(P12CertificatePath), ".credentials/gmail-" + ConnectionSettings.GoogleServiceAccountEmail + ".json");
                            var clientSecrets = GoogleClientSecrets.Load(secretsStream);
                            FileDataStore dataStore = new FileDataStore(credPath, true);
                            List<string> userScopes = new List<string>(Scopes);
                            // The interactive flow also asks for full mail access, which the
                            // service-account scopes below leave out.
                            userScopes.Add(GmailService.Scope.MailGoogleCom);
                            // Blocking on Result may open a browser and wait for the user to sign
                            // in; any failure surfaces as an AggregateException and is handled in
                            // the catch below.
                            credential = GoogleWebAuthorizationBroker.AuthorizeAsync(
                                clientSecrets.Secrets,
                                userScopes.ToArray(),
                                "user",
                                CancellationToken.None,
                                dataStore).Result;

                            ConnectServicesForCredentials();
                        }
                    }
                    else
                    {

                        // The key set is stored in the machine key store and persisted.
                        X509Certificate2 certificate = new X509Certificate2(P12CertificatePath,
                            "notasecret", X509KeyStorageFlags.MachineKeySet | X509KeyStorageFlags.Exportable | X509KeyStorageFlags.PersistKeySet);

                        ServiceAccountCredential.Initializer initer = new ServiceAccountCredential.Initializer(ConnectionSettings.GoogleServiceAccountEmail)
                        {
                            Scopes = Scopes
                        };

                        // Setting User makes the service account act on behalf of that mailbox;
                        // with no user email it acts as itself.
                        if (!String.IsNullOrEmpty(UserEmail))
                        {
                            initer.User = UserEmail;
                        }

                        credential = new ServiceAccountCredential(initer.FromCertificate(certificate));
                        // When no token is granted, the services stay unset and the connection fails.
                        if (((ServiceAccountCredential)credential).RequestAccessTokenAsync(CancellationToken.None).Result)
                        {
                            ConnectServicesForCredentials();
                        }
                        else
                        {
                            LastError = "No access token was granted";
                            return false;
                        }
                    }

                }
                catch (Exception e)
                {
                    // Every failure is logged and reduced to LastError, so callers only see false
                    // and must read LastError for the reason.
                    log.Debug("Connecting as: " + ServiceAccountEmail + " / " + UserEmail);
                    log.Debug("Connection error: ", e);
                    LastError = e.Message;

                    if (e.InnerException != null)
                    {
                        // The inner message is appended because the blocking Result calls wrap the
                        // real cause.
                        LastError += "\n" + e.InnerException.Message;
                    }
                    return false;
                }
                return true;
            }
            else
            {
                // An existing Gmail service counts as connected, and no credential check is made
                // again.
                return true;
            }
        }

        /// <summary>
        /// All three API services share the same credential, so they sign in as the same identity.
        /// </summary>
        private void ConnectServicesForCredentials()
        {
            // Create Gmail API service.
            gmailService = new GmailService(new BaseClientService.Initializer()
            {
                HttpClientInitializer = credential,
                ApplicationName = ApplicationName
            });

            // Create Google Calendar API service.
            calendarService = new CalendarService(new BaseClientService.Initializer()
            {
                HttpClientInitializer = credential,
                ApplicationName = ApplicationName,
            });

            tasksService = new TasksService(new BaseClientService.Initializer()
            {
                HttpClientInitializer = credential,
                ApplicationName = ApplicationName,
            });

            // The GData contacts client cannot use the credential object and needs a raw access
            // token instead.
            String accessToken = "";

            if (credential is ServiceAccountCredential)
            {
                accessToken = ((credential as ServiceAccountCredential) as ServiceCredential).Token.AccessToken;
            }
            else
            {
                accessToken = (credential as UserCredential).Token.AccessToken;
            }

            // The token is read once here, so this contacts request does not follow later token
            // refreshes.
            RequestSettings settings = new RequestSettings(ApplicationName, accessToken)
            {
                AutoPaging = true,
                UseSSL = true
            };

            ContactsRequest cr = new ContactsRequest(settings);


            this.contactRequest = cr;
        }

        /// <summary>
        /// Disconnect from the Google account.
        /// </summary>
        public void Disconnect()
        {
            // Only the Gmail service is cleared; IsConnected and Connect depend on that field
            // alone.
            this.gmailService = null;
        }
        /// <summary>
        /// Initialize the connection settings and connect to Google
        /// </summary>
        /// <param name="connectionSettings">GoogleConnectionSettings used for connecting</param>
        /// <returns>true if success, false otherwise</returns>
        public bool InitConnection(GoogleConnectionSettings connectionSettings)
        {
            Disconnect();
            this.ConnectionSettings = connectionSettings;
            return Connect();
        }

        /// <summary>
        /// Is the Google connector connected to Google
        /// </summary>
        public bool IsConnected
        {
            get
            {
                return (this.gmailService != null);
            }
        }
        /// <summary>
        /// Get the mail label (actually folder) for the ID
        /// </summary>
        /// <param name="labelId">The Google mail label id</param>
        /// <returns>A Google Mail Label</returns>
        public Google.Apis.Gmail.v1.Data.Label GetMailLabelById(string labelId)
        {
            Google.Apis.Gmail.v1.Data.Label label = GmailSvc.Users.Labels.Get("me", labelId).Execute();
            return label;
        }
        /// <summary>
        /// Create or return the Google label (like folder) for the specified label name
        /// </summary>
        /// <param name="labelName">Google label name</param>
        /// <returns>The Google Mail Label</returns>
        public Google.Apis.Gmail.v1.Data.Label EnsureMailLabel(string labelName)
        {
            // Backslashes count as level separators, so "A\B" and "A/B" name the same label.
            labelName = labelName.Replace('\\', '/');
            int slash_pos = labelName.IndexOf('/');
            // Parents are created first, one after another, since Gmail nests labels only by "/"
            // in the name. For "A/B/C", the calls run for "A", then "A/B", then "A/B/C".
            if (slash_pos > 0)
            {
                EnsureMailLabel(labelName.Substring(0, slash_pos));
                // After a recursive parent call the query is reset, so it ends up holding only the
                // deepest label of this call.
                LabelQuery = "";
            }

            IList<Google.Apis.Gmail.v1.Data.Label> labels = GmailSvc.Users.Labels.List("me").Execute().Labels;
            if (!String.IsNullOrEmpty(LabelQuery))
            {
                LabelQuery += " ";
            }
            // With the reset above, the query for "A/B" is label:"A/B".
            LabelQuery += "label:\"" + labelName + "\"";

            if ((labels != null) && (labels.Count > 0))
            {
                foreach (Google.Apis.Gmail.v1.Data.Label label in labels)
                {
                    // A match is case- and whitespace-insensitive and checks both name and id, so
                    // system ids such as INBOX resolve without creating anything.
                    if ((label.Name.ToLowerInvariant().Trim() == labelName.ToLowerInvariant().Trim())
                        || (label.Id.ToLowerInvariant().Trim() == labelName.ToLowerInvariant().Trim()))
                    {
                        return label;
                    }
                }
            }

            // The label does not exist.  Create it.
            Google.Apis.Gmail.v1.Data.Label newLabel = new Google.Apis.Gmail.v1.Data.Label() { Name = labelName };
            newLabel = GmailSvc.Users.Labels.Create(newLabel, "me").Execute();

            return newLabel;
        }

        /// <summary>
        /// Check whether the Google contact group (label) exists
        /// </summary>
        /// <param name="labelName">Name or system group of the contact group</param>
        /// <returns>true if the group exists, false otherwise</returns>
        private bool HasContactGroup(string labelName)
        {
            Feed<Group> groupList = ContactSvc.GetGroups();
            foreach (Group cgrp in groupList.Entries)
            {
                // A match may be on the system group id or on the title.
                if ((cgrp.SystemGroup == labelName)
                    || (cgrp.Title == labelName))
                {
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// create or return the Google label (or other type of container like folders) for the module name and label provided
        /// </summary>
        /// <param name="moduleName">Name of the module</param>
        /// <param name="labelName">Google label name (like folder)</param>
        /// <returns>true if success, false otherwise</returns>
        public bool EnsureLabel(String moduleName, String labelName)
        {
            // LabelIdsList must already exist; SetRootFolderByPath creates it for these module
            // names.
            if ((moduleName == "Emails") || (moduleName.StartsWith("Emails.")) || (moduleName.StartsWith("Folders")))
            {
                MailLabel = EnsureMailLabel(labelName);
                LabelIdsList.Add(MailLabel.Id);
                return true;
            }
            else if (moduleName == "Appointments")
            {
                // "primary" refers to the account's main calendar, so no lookup or creation is
                // done.
                if (labelName == "primary")
                {
                    LastCalendarId = labelName;
                    return true;
                }
                IList<Google.Apis.Calendar.v3.Data.CalendarListEntry> calendarsList = CalendarSvc.CalendarList.List().Execute().Items;

                foreach (var entry in calendarsList)
                {
                    // Summaries are compared exactly, and the first calendar with that summary
                    // wins.
                    if (entry.Summary == labelName)
                    {
                        LastCalendarId = entry.Id;
                        return true;
                    }
                }

                Google.Apis.Calendar.v3.Data.Calendar newcal = new Google.Apis.Calendar.v3.Data.Calendar();
                newcal.Summary = labelName;
                newcal = CalendarSvc.Calendars.Insert(newcal).Execute();

                LastCalendarId = newcal.Id;
                return true;
            }
            else if (moduleName == "Contacts")
            {
                // These names mean no group, stored as an empty id.
                if ((labelName == "primary") || (labelName == "default") || (labelName == ""))
                {
                    LastGroupId = "";
                    return true;
                }

                Feed<Group> groupList = ContactSvc.GetGroups();
                foreach (Group cgrp in groupList.Entries)
                {
                    if ((cgrp.SystemGroup == labelName) || (cgrp.Title == labelName))
                    {
                        LastGroupId = cgrp.Id;
                        return true;
                    }
                }
                Group ngroup = ContactSvc.Insert<Group>(new System.Uri(GroupsQuery.CreateGroupsUri("default")), new Group { Title = labelName });
                LastGroupId = ngroup.Id;
                // The new group may not appear in listings at once, so this polls for up to about
                // ten seconds. The method returns true even if the group never shows up.
                for (int i = 0; i < 10; i++)
                {
                    Thread.Sleep(1000);
                    if (HasContactGroup(labelName))
                    {
                        return true;
                    }
                }
                return true;
            }
            else if (moduleName == "Tasks")
            {
                // "@default" refers to the default task list and is used as is.
                if (labelName == "@default")
                {
                    LastTaskListId = labelName;
                    return true;
                }
                var tasklists = tasksService.Tasklists.List().Execute().Items;

                // Task lists match on title or id, so an existing id can also be given.
                foreach (var tl in tasklists)
                {
                    if ((tl.Title == labelName) || (tl.Id == labelName))
                    {
                        LastTaskListId = tl.Id;
                        return true;
                    }
                }
                var nlist = new Google.Apis.Tasks.v1.Data.TaskList();
                nlist.Title = labelName;
                var tlinsert = tasksService.Tasklists.Insert(nlist).Execute();

                LastTaskListId = tlinsert.Id;
                return true;
            }

            return false;
        }

        /// <summary>
        /// Set the root folder path.
        /// </summary>
        /// <param name="moduleName">name of the module this should be set</param>
        /// <param name="path">breakdown of the root folder path (labels for Google)</param>
        public bool SetRootFolderByPath(string moduleName, StringList path)
        {
            this.ModuleName = moduleName;
            this.RootFolderPath = path;

            // Mail state starts fresh for these modules. The "Folders" modules get a new label
            // list here but no LabelIds below.
            if ((moduleName == "Emails") || (moduleName.StartsWith("Emails.")) || (moduleName.StartsWith("Folders")))
            {
                this.LabelQuery = "";
                this.LabelIdsList = new StringList();
            }
            String lname = "";
            String delim = "";
            foreach (String p in path)
            {
                // Each step passes the path so far. For ["A","B"], labels "A" and then "A/B" are
                // ensured.
                lname += delim + p;
                delim = "/";

                // A false result is only logged and the loop goes on; the method always returns
                // true.
                if (!this.EnsureLabel(moduleName, lname))
                {
                    log.Debug("Failed to create label: " + lname + " for module: " + moduleName);
                }
            }
            if ((moduleName == "Emails") || (moduleName.StartsWith("Emails.")))
            {
                this.LabelIds = new Repeatable<string>(LabelIdsList);
            }
            return true;
        }

        /// <summary>
        /// Delete the root label that this connector is connected to
        /// </summary>
        public void DeleteRootLabel()
        {
            // MailLabel is the last label ensured, which is the deepest level of the root path,
            // not its top level.
            this.GmailSvc.Users.Labels.Delete("me", this.MailLabel.Id).Execute();
        }

    }
}
