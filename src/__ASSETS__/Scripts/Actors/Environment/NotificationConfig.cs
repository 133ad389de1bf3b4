/*
 * Keeps per-category notification opt-in flags in a JSON file under the app's persistent data
 * folder and mirrors them into a player profile. On Start the component survives scene loads,
 * builds the file path and loads the flags, writing five false defaults when no file exists yet.
 * SetProfile replaces the in-memory flags with the five values read from the profile and rewrites
 * the file. Later changes through SetMobileNotificationAcceptance update memory, file and profile
 * together, while NotificationConfigData owns the dictionary and all file reads and writes.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.IO;
using Assets.Scripts.NetworkClasses;
using BestHTTP;
using BestHTTP.JSON;

namespace Assets.Scripts
{
    [Serializable]
    public class NotificationConfig: MonoBehaviour
    {
        const string ConfigFilename = "notification_config.json";

        /// <summary>
        /// Static, so every instance shares one path; it is assigned only in Start, and both the
        /// cache load and SetProfile build their data object from it, so they expect Start to have
        /// run first.
        /// </summary>
        private static string _notificationConfigFilePath;

        private NodeProfile _profile;
        private NotificationConfigData _data;

        void Start()
        {
            // Keeps this component and its loaded flags alive across scene loads.
            DontDestroyOnLoad(gameObject);
            _notificationConfigFilePath = Path.Combine(Application.persistentDataPath, ConfigFilename);

            LoadConfigFromCache();

        }

        void LoadConfigFromCache()
        {
            _data = new NotificationConfigData(_notificationConfigFilePath);
            _data.AttemptInitializeFromFile();

        }

        /// <summary>
        /// Sets all five categories to true in both the file and the profile and records the opt-in
        /// in PlayerPrefs; _profile must already have been supplied through SetProfile.
        /// </summary>
        public void AcceptToReceiveNotifications()
        {
            MsdkHandler.Instance.RegisterForNotifications();
            _data.AcceptAllNotification();
            _profile.AcceptAllNotification();

            PlayerPrefs.SetInt("HasAcceptedOptin", 1);
        }

        public void SetProfile(NodeProfile profile)
        {
            _profile = profile;
            InitializeConfigFromProfile();
        }

        /// <summary>
        /// Discards whatever was loaded from the file and rebuilds the flags from the profile
        /// alone, then overwrites the file, so the profile's values win over the cached ones.
        /// </summary>
        void InitializeConfigFromProfile()
        {
            _data = new NotificationConfigData(_notificationConfigFilePath);

            SetAcceptanceFromProfile("HasAcceptedDailyQuest");
            SetAcceptanceFromProfile("HasAcceptedFriendRequest");
            SetAcceptanceFromProfile("HasAcceptedNewsAndAnnouncement");
            SetAcceptanceFromProfile("HasAcceptedOther");
            SetAcceptanceFromProfile("HasAcceptedSeasonReset");

            _data.Persist();
        }

        private void SetAcceptanceFromProfile(string key)
        {
            bool newAcceptanceValue = _profile.ReadPublicData<bool>(key);
            _data.HasAccepted[key] = newAcceptanceValue;
        }

        /// <summary>
        /// Updates memory, then the file, then the profile. Any string is accepted as a key, so an
        /// unknown type becomes an extra entry that is persisted as well.
        /// </summary>
        public void SetMobileNotificationAcceptance(string type, bool newAcceptanceValue)
        {
            _data.HasAccepted[type] = newAcceptanceValue;
            _data.Persist();

            _profile.WritePublicData(type, newAcceptanceValue);
        }

        /// <summary>
        /// TryGetValue leaves the out value false for a missing key, so an unknown type reads as
        /// not accepted.
        /// </summary>
        public bool HasAcceptedNotification(string type)
        {
            bool currentSelection;
            _data.HasAccepted.TryGetValue(type, out currentSelection);
            return currentSelection;
        }
    }

    [Serializable]
    class NotificationConfigData
    {
        public Dictionary<string, bool> HasAccepted = new Dictionary<string, bool>();
        private string _filepath;


        public NotificationConfigData(string path)
        {
            _filepath = path;
        }

        /// <summary>
        /// With no file, defaults are written straight back, so the file exists after the first
        /// launch.
        /// </summary>
        public void AttemptInitializeFromFile()
        {
            if (File.Exists(_filepath))
            {
                LoadFromFile();
            }
            else
            {
                InitializeDefault();
            }
        }

        void LoadFromFile()
        {
            string json = File.ReadAllText(_filepath);

            // An empty file leaves the dictionary empty, so every query then returns false.
            if (!String.IsNullOrEmpty(json))
            {

                var decodedResult = Json.Decode(json);
                RemapDumbResultFromJsonSerializerIntoDictionnary(decodedResult);
            }
        }

        /// <summary>
        /// Json.Decode yields a Dictionary&lt;string, object&gt; for a JSON object; each value must
        /// be a JSON boolean for the cast to succeed. Entries go into the dictionary this object
        /// created, which is still empty on this path.
        /// </summary>
        void RemapDumbResultFromJsonSerializerIntoDictionnary(object thingsList)
        {
            Dictionary<string, object> thingsDict = (Dictionary<string, object>)thingsList;

            foreach(KeyValuePair<string, object> entry in thingsDict)
            {
               HasAccepted.Add(entry.Key, (bool)entry.Value);
            }
        }

        void InitializeDefault()
        {
            HasAccepted["HasAcceptedDailyQuest"] = false;
            HasAccepted["HasAcceptedFriendRequest"] = false;
            HasAccepted["HasAcceptedNewsAndAnnouncement"] = false;
            HasAccepted["HasAcceptedOther"] = false;
            HasAccepted["HasAcceptedSeasonReset"] = false;
            Persist();
        }

        /// <summary>
        /// Serializes the whole dictionary and replaces the file's contents, not just the changed
        /// entry.
        /// </summary>
        public void Persist()
        {
            string json = Json.Encode(HasAccepted);
            File.WriteAllText(_filepath, json);
        }

        public void AcceptAllNotification()
        {
            HasAccepted["HasAcceptedDailyQuest"] = true;
            HasAccepted["HasAcceptedFriendRequest"] = true;
            HasAccepted["HasAcceptedNewsAndAnnouncement"] = true;
            HasAccepted["HasAcceptedOther"] = true;
            HasAccepted["HasAcceptedSeasonReset"] = true;

            Persist();
        }
    }
}
