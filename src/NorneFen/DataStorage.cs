/*
 * Stores string values under keys in several backends at once and reconciles them on load.
 * DataStorageValue wraps each value in a JSON envelope holding a save time, an access level, an
 * encryption type and the data, and backends see only that text. DataStorageManager saves to each
 * DataStorage whose flags match the request and loads from all of them. It picks a winner with the
 * key's DataStorageEntry policy and can write the winner back to backends that disagree. Network
 * backends can also answer asynchronously through RequestString and OnResponse, with Update
 * dropping requests that outlive networkTimeout.
 */
using System;
using System.Security.Cryptography;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

using MiniJSON;
using NorneFen.Util;

namespace NorneFen {
    public abstract class DataStorage  : MonoBehaviour {

        /// <summary>
        /// Tested bitwise against the flags passed to DataStorageManager.SaveString.
        /// </summary>
        public abstract DataStorageFlags storageFlags { get; }

        public abstract void SaveString(string key, string value, DataAccessLevel accessLevel);
        public abstract string LoadString(string key);
    }

    /// <summary>
    /// Holds the value of one key from one backend. As a struct it is copied on assignment, so
    /// ToString's update of rawData affects only the copy it is called on.
    /// </summary>
    public struct DataStorageValue {
        
        public bool isParsed;

        public DataAccessLevel accessLevel;
        public long time;
        public string parsed;
        public string rawData;
        public double number;

        /// <summary>
        /// A parsed value with empty data counts as invalid, and ApplyPolicy lets any valid value
        /// win over it.
        /// </summary>
        public bool isValid {
            get {
                return isParsed && !string.IsNullOrEmpty(parsed);
            }
        }

        /// <summary>
        /// Empty or null raw text means nothing is stored: the value is reset and true is returned,
        /// leaving it invalid. Text that isn't a JSON object returns false. A missing Time reads as
        /// 0, a missing Access leaves that field unchanged, and a missing Encypt means None.
        /// </summary>
        public static bool TryParseValue(string value, ref DataStorageValue storageValue) {
            if (string.IsNullOrEmpty(value)) {
                storageValue = default(DataStorageValue);
                return true;
            }
            storageValue.rawData = value;
            try {
                EncryptionType encType = EncryptionType.None;
                
                Dictionary<string, System.Object> jsonData = Json.Deserialize(value) as Dictionary<string, object>;
                if (jsonData == null) {
                    return false;
                }
                object jsonVal;
                if (jsonData.TryGetValue("Time", out jsonVal)) {
                    storageValue.time = (long)Convert.ChangeType(jsonVal, typeof(long));
                }
                else {
                    storageValue.time = 0;
                }
                if (jsonData.TryGetValue("Access", out jsonVal)) {
                    storageValue.accessLevel = (DataAccessLevel)((int)Convert.ChangeType(jsonVal, typeof(int)));
                }
                if (jsonData.TryGetValue("Encypt", out jsonVal)) {
                    encType = (EncryptionType)((int)Convert.ChangeType(jsonVal, typeof(int)));
                }
                if (jsonData.TryGetValue("Data", out jsonVal)) {
                    string jsonText = jsonVal.ToString();
                    // Data stored as a JSON object or array is turned back into JSON text before
                    // decrypting.
                    if (jsonVal is Dictionary<string, object> || jsonVal is List<object>) {
                        jsonText = Json.Serialize(jsonVal);
                    }
                    // The save time's text is passed to Cryptor together with the data.
                    storageValue.parsed = Cryptor.Decrypt(encType, jsonText, storageValue.time.ToString());
                }
            }
            catch (Exception e) {
                Logger.LogWarning("DataStorageManager.TryParseValue() warning : exception '" + e.ToString() + "' !!!");
                return false;
            }
            storageValue.isParsed = true;
            // number holds the data read as a double for MaxValue and MinValue, and stays 0 when
            // the text isn't numeric.
            double.TryParse(storageValue.parsed, out storageValue.number);
            return true;
        }

        /// <summary>
        /// Builds the envelope with EncryptionType.None and caches the result in rawData; the key
        /// names must match the ones TryParseValue reads.
        /// </summary>
        public override string ToString() {
            Dictionary<string, object> jsonData = new Dictionary<string, object>();
            
            EncryptionType encType = EncryptionType.None;

            jsonData.Add("Time", time);
            jsonData.Add("Access", (int)accessLevel);
            jsonData.Add("Encypt", (int)encType);
            jsonData.Add("Data", Cryptor.Encrypt(encType, parsed, time.ToString()));

            rawData = Json.Serialize(jsonData);
            return rawData;
        }
    }

    [Serializable]
    public class DataStorageEntry {
        public string key;
        /// <summary>
        /// Decides which of two valid values wins in ApplyPolicy when no policyCallback is set.
        /// </summary>
        public DataStoragePolicy policy = DataStoragePolicy.LastSaved;

        public MonoBehaviour dataContainer;
        public string dataName;
        public PropertyInfo propertyInfo;
        public FieldInfo fieldInfo;

        public delegate DataStorageValue policyDelegate(DataStorageValue oldValue, DataStorageValue newValue);
        public policyDelegate policyCallback;

        /// <summary>
        /// Resolves dataName on dataContainer to a public property and a public field; either may
        /// come back null.
        /// </summary>
        public void Setup() {
            if (dataContainer != null && !string.IsNullOrEmpty(dataName)) {
                propertyInfo = dataContainer.GetType().GetProperty(dataName);
                fieldInfo = dataContainer.GetType().GetField(dataName);
            }
        }

        /// <summary>
        /// An invalid value loses to a valid one, and when both are invalid the new one is
        /// returned. LastSaved keeps the later time, while MaxValue and MinValue compare number,
        /// and ties keep the old value. For example, an old time of 100 and a new time of 120 under
        /// LastSaved return the new value.
        /// </summary>
        public DataStorageValue ApplyPolicy(DataStorageValue oldValue, DataStorageValue newValue) {
            if (!oldValue.isValid) {
                return newValue;
            }
            if (!newValue.isValid) {
                return oldValue;
            }

            if (policyCallback != null) {
                return policyCallback(oldValue, newValue);
            }

            switch (policy) {
                case DataStoragePolicy.LastSaved:
                    if (oldValue.time < newValue.time) {
                        return newValue;
                    }
                    break;

                case DataStoragePolicy.MaxValue:
                    if (oldValue.number < newValue.number) {
                        return newValue;
                    }
                    break;

                case DataStoragePolicy.MinValue:
                    if (oldValue.number > newValue.number) {
                        return newValue;
                    }
                    break;
            }
            return oldValue;
        }

        public void ApplyValue(DataStorageValue value) {
        }
    }

    public class DataStorageRequest {
        public DataStorageEntry entry;
        public float requestTime;
        /// <summary>
        /// Counts the network storages still expected to answer.
        /// </summary>
        public int storageCount;
        public DataStorageValue storageValue;

        public Action<string, DataStorageValue> responseCallback;
        public Action<string> timeoutCallback;
    }

    public class DataStorageManager : ManagerBase<DataStorageManager> {

        /// <summary>
        /// Seconds, measured on Time.realtimeSinceStartup, before a pending request is dropped.
        /// </summary>
        [HideInInspector]
        public float networkTimeout = 10.0f;
        /// <summary>
        /// When set, LoadString writes the winning value back to each storage that returned a
        /// different or invalid value.
        /// </summary>
        public bool syncStorages = true;

        public static readonly DateTime baseTime = new DateTime(2013, 1, 1, 0, 0, 0, DateTimeKind.Utc);
        /// <summary>
        /// Whole seconds since baseTime by Clock.UtcNow; the LastSaved policy compares these
        /// values.
        /// </summary>
        public static long storageTime {
            get {
                return (long)(Clock.UtcNow - baseTime).TotalSeconds;
            }
        }

        public DataStorage [] dataStorages = new DataStorage[0];
        public List<DataStorageEntry> dataEntryList = new List<DataStorageEntry>();

        protected Dictionary<string, DataStorageEntry> mDataEntryDict = new Dictionary<string,DataStorageEntry>();
        /// <summary>
        /// Pending RequestString calls, removed when every network storage has answered or on
        /// timeout.
        /// </summary>
        protected List<DataStorageRequest> mRequests = new List<DataStorageRequest>();

        /// <summary>
        /// A request expires once requestTime + networkTimeout is no longer later than now. For
        /// example, a request made at 3.0 with a timeout of 10 expires on the first frame at 13.0
        /// or later.
        /// </summary>
        private void Update() {
            float time = Time.realtimeSinceStartup;
            for (int idx = 0; idx < mRequests.Count; idx++) {
                DataStorageRequest request = mRequests[idx];
                if (request.requestTime + networkTimeout > time) {
                    continue;
                }
                if (request.timeoutCallback != null) {
                    request.timeoutCallback(request.entry.key);
                }
                // Decrementing idx after RemoveAt keeps the next request from being skipped.
                mRequests.RemoveAt(idx--);
            }
        }

        /// <summary>
        /// Rebuilds the key lookup when its size no longer matches dataEntryList, such as after
        /// entries are added in the inspector. Equal counts are taken as in step, and a repeated
        /// key makes Add throw.
        /// </summary>
        protected void CheckDictionary() {
            if (mDataEntryDict.Count == dataEntryList.Count) {
                return;
            }
            mDataEntryDict.Clear();

            foreach (DataStorageEntry entry in dataEntryList) {
                entry.Setup();
                mDataEntryDict.Add(entry.key, entry);
            }
        }

        public DataStorageEntry GetKey(string key, bool add) {
            CheckDictionary();

            DataStorageEntry storageEntry;
            if (mDataEntryDict.TryGetValue(key, out storageEntry)) {
                return storageEntry;
            }
            if (!add) {
                return null;
            }
            storageEntry = new DataStorageEntry();
            storageEntry.key = key;
            // Added to both collections so the counts stay equal and CheckDictionary doesn't
            // rebuild.
            dataEntryList.Add(storageEntry);
            mDataEntryDict.Add(key, storageEntry);

            return storageEntry;
        }

        public void SaveString(string key, string value) {
            SaveString(key, value, DataAccessLevel.Private, DataStorageFlags.Local, DataStorageFlags.Network);
        }

        /// <summary>
        /// Builds one envelope and sends it to each storage whose flags share a bit with any
        /// requested flag. The break means a storage that matches several flags is written once.
        /// </summary>
        public void SaveString(string key, string value, DataAccessLevel accessLevel, params DataStorageFlags[] flags) {
            DataStorageValue storageValue = new DataStorageValue();
            storageValue.time = storageTime;
            storageValue.accessLevel = accessLevel;
            storageValue.parsed = value;

            string rawValue = storageValue.ToString();

            foreach (DataStorage storage in dataStorages) {
                if (!storage) {
                    continue;
                }
                foreach (DataStorageFlags flag in flags) {
                    if ((flag & storage.storageFlags) != 0) {
                        storage.SaveString(key, rawValue, accessLevel);
                        break;
                    }
                }
            }
        }

        public void SaveDict(IDictionary<string, string> dict) {
            foreach (KeyValuePair<string, string> pair in dict) {
                SaveString(pair.Key, pair.Value);
            }
        }

        /// <summary>
        /// Reads key from every storage and folds the parsed values through the entry's policy,
        /// starting from an invalid value, then returns the winner. Storages whose text fails to
        /// parse are logged and left out of both the choice and the write-back.
        /// </summary>
        public DataStorageValue LoadString(string key) {

            DataStorageEntry entry = GetKey(key, true);
            DataStorageValue resultValue = new DataStorageValue();

            Dictionary<DataStorage, DataStorageValue> dict = new Dictionary<DataStorage, DataStorageValue>();
            
            foreach (DataStorage storage in dataStorages) {
                if (!storage) {
                    continue;
                }
                DataStorageValue storageValue = new DataStorageValue();
                string rawData = storage.LoadString(key);
                if (!DataStorageValue.TryParseValue(rawData, ref storageValue)) {
                    Logger.LogError("DataStorageManager.LoadString() error : can't parse key '" + key + "' / value '" + rawData + "' !!!");
                    continue;
                }
                dict.Add(storage, storageValue);
                resultValue = entry.ApplyPolicy(resultValue, storageValue);
            }
            
            if (!resultValue.isValid) {
                return resultValue;
            }
            if (syncStorages) {

                foreach (KeyValuePair<DataStorage, DataStorageValue> pair in dict) {
                    if (pair.Value.isValid && pair.Value.parsed == resultValue.parsed) {
                        continue;
                    }
                    // The winner's envelope text is copied as is, so its time and data stay the
                    // same, while each storage keeps its own access level.
                    pair.Key.SaveString(key, resultValue.rawData, pair.Value.accessLevel);
                }
            }

            return resultValue;
        }

        public void LoadDict(IDictionary<string, string> dict) {

            // Keys are copied first because assigning to dict while enumerating its Keys would
            // throw. A key with nothing stored gets a null value.
            foreach (string key in new List<string>(dict.Keys)) {
                dict[key] = LoadString(key).parsed;
            }
        }

        /// <summary>
        /// Registers the request before asking the network storages, and storageCount counts them.
        /// With no network storages, the request stays until Update times it out.
        /// </summary>
        public void RequestString(string key, Action<string, DataStorageValue> responseCallback, Action<string> timeoutCallback) {
            DataStorageRequest request = new DataStorageRequest();
            request.entry = GetKey(key, true);
            request.requestTime = Time.realtimeSinceStartup;
            request.responseCallback = responseCallback;
            request.timeoutCallback = timeoutCallback;
            mRequests.Add(request);

            // Only storages that are DataStorageNetwork are asked; storages of any other type in
            // the list are skipped.
            foreach (DataStorage storage in dataStorages) {
                DataStorageNetwork network = storage as DataStorageNetwork;
                if (!network) {
                    continue;
                }
                request.storageCount++;
                network.RequestString(key);
            }
        }

        /// <summary>
        /// Folds one network answer into the first pending request for key. A value that fails to
        /// parse is logged and leaves the count unchanged.
        /// </summary>
        public void OnResponse(DataStorageNetwork storage, string key, string value) {
            for (int idx = 0; idx < mRequests.Count; idx++) {
                DataStorageRequest request = mRequests[idx];
                if (request.entry.key != key) {
                    continue;
                }
                DataStorageValue storageValue = new DataStorageValue();
                if (!DataStorageValue.TryParseValue(value, ref storageValue)) {
                    Logger.LogError("DataStorageManager.OnResponse() error : can't parse key '" + key + "' / value '" + value + "' !!!");
                    break;
                }
                // Each response matches only the first pending request with that key. Identical
                // data only counts down storageCount.
                if (request.storageValue.parsed == storageValue.parsed) {
                    if (--request.storageCount == 0) {
                        mRequests.RemoveAt(idx);
                    }
                    break;
                }
                
                // When the policy result differs from the previous best, responseCallback receives
                // this response's value. Every answer counts down storageCount, and the request is
                // removed when it reaches zero.
                string orgParsed = request.storageValue.parsed;
                request.storageValue = request.entry.ApplyPolicy(request.storageValue, storageValue);

                if (request.storageValue.parsed != orgParsed) {
                    request.entry.ApplyValue(storageValue);
                    if (request.responseCallback != null) {
                        request.responseCallback(key, storageValue);
                    }
                }

                if (--request.storageCount == 0) {
                    mRequests.RemoveAt(idx);
                }
                break;
            }
        }

    }
}
