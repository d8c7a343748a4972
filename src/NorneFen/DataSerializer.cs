/*
 * Turns the public members of a list of Unity components into flat string key/value pairs and
 * back, with dotted keys such as "ComponentName.field.0.sub". Writing walks each component by
 * reflection through the SerializeToDict overloads. It keeps only members whose DataSerializable
 * attribute accepts the current tag, and only values that differ from the captured defaults.
 * Reading splits each key on its first dot and hands the rest to ParseConfigurations, which
 * descends through fields, properties and list indices until it converts the text to the member's
 * type. SetupDefaultConfigurations must run first, or default filtering and default filling have
 * no entries to use.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

using MiniJSON;

namespace NorneFen {

    public class DataSerializer : MonoBehaviour {

        /// <summary>
        /// Passed as includeUntagged to each attribute check, and also changes how
        /// BuildDefaultConfigurations filters entries by tag.
        /// </summary>
        public bool includeUntagged = true;
        /// <summary>
        /// Each component's GameObject name, not its type, becomes the first key segment, so
        /// components on objects with the same name share one key space.
        /// </summary>
        public List<MonoBehaviour> componentsToSerialize = new List<MonoBehaviour>(); 
        /// <summary>
        /// Filled by SetupDefaultConfigurations with each serializable value at that moment plus
        /// the tags gathered along its path; it is cleared first, so it holds one snapshot.
        /// </summary>
        public List<DataSerializerConfig> defaultConfigurations = new List<DataSerializerConfig>();

        public static string DictToString(IDictionary<string, string> dict) {
            // An empty dictionary yields an empty string rather than JSON text, and StringToDict
            // turns an empty string back into an empty dictionary, so the round trip holds.
            if (dict.Count == 0) {
                return string.Empty;
            }
            return Json.Serialize(dict);
        }

        public static Dictionary<string, string> FileToDict(string path) {
            // path is a Resources path; a missing asset or one that isn't a TextAsset yields null
            // after logging.
            TextAsset dictText = Resources.Load(path) as TextAsset;
            if (dictText == null) {
                Logger.LogError("NorneFen.DataSerializer.SerializeFromFile() error : '" + path + "' not exist !!!");
                return null;
            }
            return StringToDict(dictText.text);
        }

        public static Dictionary<string, string> StringToDict(string text) {
            if (string.IsNullOrEmpty(text)) {
                return new Dictionary<string, string>();
            }
            // Only a top-level JSON object is accepted; arrays, scalars and text MiniJSON can't
            // parse give an empty dictionary, not an error.
            Dictionary<string, object> dict = Json.Deserialize(text) as Dictionary<string, object>;
            if (dict == null) {
                return new Dictionary<string, string>();
            }
            Dictionary<string, string> result = new Dictionary<string, string>();
            foreach (KeyValuePair<string, object> entry in dict) {
                // Each value becomes its ToString text, so a JSON true arrives as "True" and
                // numbers arrive in their .NET string form.
                result.Add(entry.Key, entry.Value.ToString());
            }
            return result;
        }

        public static bool CopyObject(object source, object target) {
            // Types must match exactly, so a derived object and an object of its base type are
            // rejected.
            if (source.GetType() != target.GetType()) {
                Logger.LogException(new Exception("DataSerializer.CopyObject() error : source(" + source.ToString() + ") and target(" + target.ToString() + ") is not same type !!!"));
                return false;
            }
            Dictionary<string, string> dict = new Dictionary<string,string>();

            // The copy goes through text: source is written with an empty tag and includeUntagged
            // set, then parsed back into target. Only members that survive a ToString and
            // Convert.ChangeType round trip are copied.
            SerializeToDict(source, dict, string.Empty, true);
            return SerializeFromDict(target, dict, string.Empty, true);
        }

        /// <summary>
        /// Carries the settings of one serialization pass down the recursion. configList,
        /// configDict or both receive the output, and defaultConfigs, when set, holds back values
        /// equal to their default.
        /// </summary>
        public class SerializeInfo {
            public List<DataSerializerConfig> configList;
            public IDictionary<string, string> configDict;
            public IDictionary<string, string> defaultConfigs;
            public string tag;
            public bool includeUntagged;
        }
        public static void SerializeToDict(object serializable, IDictionary<string, string> configurations, string tag, bool includeUntagged) {
            SerializeToDict(serializable, configurations, null, tag, includeUntagged);
        }

        /// <summary>
        /// Starts the walk with an empty prefix, so keys are plain member paths without a component
        /// name.
        /// </summary>
        public static void SerializeToDict(object serializable, IDictionary<string, string> configurations, IDictionary<string, string> defaultConfigs, string tag, bool includeUntagged) {
            SerializeInfo info = new SerializeInfo();
            info.configDict = configurations;
            info.defaultConfigs = defaultConfigs;
            info.tag = tag;
            info.includeUntagged = includeUntagged;
            SerializeToDict(serializable, string.Empty, string.Empty, info);
        }

        public static bool SerializeFromString(object serializable, string configurations, string tag, bool includeUntagged) {
            return SerializeFromDict(serializable, StringToDict(configurations), tag, includeUntagged);
        }

        public static bool SerializeFromDict(object serializable, IDictionary<string, string> configurations, string tag, bool includeUntagged) {
            return SerializeFromDict(serializable, configurations, tag, includeUntagged, false);
        }

        /// <summary>
        /// includeNoAttr lets a leaf member be set even when it lacks a matching DataSerializable
        /// attribute. Processing stops at the first key that fails, and entries already handled
        /// stay applied.
        /// </summary>
        public static bool SerializeFromDict(object serializable, IDictionary<string, string> configurations, string tag, bool includeUntagged, bool includeNoAttr) {
            if (configurations == null) {
                Logger.LogError("NorneFen.DataSerializer.SerializeFromDict() error : no configurations !!!");
                return false;
            }
            foreach (KeyValuePair<string, string> entry in configurations) {
                if (!ParseConfigurations(serializable, entry.Key, entry.Value, tag, includeUntagged, includeNoAttr)) {
                    Logger.LogError("NorneFen.DataSerializer.SerializeFromDict() error : ParseConfigurations() error !!!");
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Merges tags into a comma-separated tag string, appending each one not already in
        /// baseTags. For example, "a,b" with {"b","c"} gives "a,b,c", and "" with {"x"} gives "x"
        /// with no leading comma.
        /// </summary>
        protected static string AddTags(string baseTags, string[] tags) {
            string[] baseList = baseTags.Split(new char[] { ',' });

            if (tags != null) {
                foreach (string replace in tags) {
                    bool needInsert = true;

                    foreach (string tag in baseList) {
                        if (tag == replace) {
                            needInsert = false;
                            break;
                        }
                    }
                    if (!needInsert) {
                        continue;
                    }
                    if (baseTags != string.Empty) {
                        baseTags += ",";
                    }
                    baseTags += replace;
                }
            }
            return baseTags;
        }

        /// <summary>
        /// Only the first DataSerializable attribute counts, and a member without any is treated as
        /// untagged. tags is set to that attribute's tags even when the check fails.
        /// </summary>
        protected static bool HasTag(DataSerializable[] attributes, string tag, out string[] tags, bool includeUntagged) {
            tags = null;
            if (attributes == null || attributes.Length == 0) {
                return false;
            }
            tags = attributes[0].tags;
            if (attributes[0].HasTag(tag, includeUntagged)) {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Handles one member value at path configName. A null value writes nothing, a list adds
        /// one entry per element with the index as the next path segment, and other non-string
        /// class values are walked member by member. Everything else is written as its ToString
        /// text.
        /// </summary>
        protected static void SerializeToDict(object serializable, object configValue, string configName, string baseTags, SerializeInfo info) {
            
            if (configValue == null) {
                return;
            }
            Type type = configValue.GetType();
            if (configValue is IList) {
                IList list = configValue as IList;
                for (int idx = 0 ; idx < list.Count ; idx++) {
                    // Example: element 1 of a field "items" on component "Player" gets the path
                    // "Player.items.1".
                    SerializeToDict(serializable, list[idx], configName + "." + idx.ToString(), baseTags, info);
                }
            }

            // Strings are classes but must be written as leaves, so they are excluded before the
            // recursion test.
            if (!(configValue is string) && type.IsClass) {
                SerializeToDict(configValue, configName, baseTags, info);
            } else {
                string strValue = configValue.ToString();
                string defValue;

                // A value is written when there are no defaults, no default for this path, or a
                // different default. With default "5", a current 5 writes nothing and a current 7
                // writes "7". The comparison is on text, so "5" and "5.0" count as different.
                if (info.defaultConfigs == null || !info.defaultConfigs.TryGetValue(configName, out defValue) || strValue != defValue) {
                    // configList keeps every written value with its accumulated tags, while
                    // configDict replaces a repeated path with the latest value.
                    if (info.configList != null) {
                        info.configList.Add(DataSerializerConfig.New(configName, strValue, baseTags));
                    }
                    if (info.configDict != null) {
                        if (info.configDict.ContainsKey(configName)) {
                            info.configDict[configName] = strValue;
                        }
                        else {
                            info.configDict.Add(configName, strValue);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Visits the public fields and then the public properties of serializable through
        /// reflection. A member is skipped unless its attribute accepts info.tag. Its own tags are
        /// merged into baseTags before descending, so nested values carry the tags of every level
        /// above them.
        /// </summary>
        protected static void SerializeToDict(object serializable, string prefix, string baseTags, SerializeInfo info) {
            
            Type type = serializable.GetType();
            FieldInfo[] fields = type.GetFields();
            foreach (FieldInfo field in fields) {
                string[] tags;

                if (!HasTag(field.GetCustomAttributes(typeof(DataSerializable), true) as DataSerializable[], info.tag, out tags, info.includeUntagged)) {
                        continue;
                }
                string configName = prefix == string.Empty ? field.Name : prefix + "." + field.Name;
                object configValue = field.GetValue(serializable);
                SerializeToDict(serializable, configValue, configName, AddTags(baseTags, tags), info);
            }

            PropertyInfo[] props = type.GetProperties();
            foreach (PropertyInfo prop in props) {
                string[] tags;

                if (!HasTag(prop.GetCustomAttributes(typeof(DataSerializable), true) as DataSerializable[], info.tag, out tags, info.includeUntagged)) {
                        continue;
                }
                string configName = prefix == string.Empty ? prop.Name : prefix + "." + prop.Name;
                // Property getters run here, so any side effect of a getter happens during
                // serialization.
                object configValue = prop.GetValue(serializable, null);
                SerializeToDict(serializable, configValue, configName, AddTags(baseTags, tags), info);
            }
        }

        /// <summary>
        /// Tries the enum name first; when Enum.Parse throws, the text is tried as an Int32 and
        /// passed through Convert.ChangeType with the enum type. If both fail, it logs and returns
        /// false with enumValue null.
        /// </summary>
        public static bool ParseEnum(Type enumType, string stringValue, out object enumValue) {
            
            enumValue = null;
            try {
                enumValue = Enum.Parse(enumType, stringValue);
                return true;
            }
            catch {
                int intVal;
                if (Int32.TryParse(stringValue, out intVal)) {
                    enumValue = Convert.ChangeType(intVal, enumType);
                    return true;
                }
            }
            Logger.LogError("DataSerializer.ParseEnum() error : can't parse '" + stringValue + "' type (" + enumType.ToString() + ") !!!");
            return false;
        }

        /// <summary>
        /// Applies one value at a dotted path below serializable. For a list, the first segment is
        /// an element index. Otherwise, a path without dots names a leaf field or property, and a
        /// dotted path names a class-typed member to descend into. For example, "items.2.name"
        /// reads field items, grows the list to three elements and sets name on element 2. Unknown
        /// names only log a warning and return true, so a stray name does not abort a load.
        /// </summary>
        protected static bool ParseConfigurations(object serializable, string configName, string configValue, string tag, bool includeUntagged, bool includeNoAttr) {
            
            Type type = serializable.GetType();

            int idx = configName.IndexOf(".");

            string[] tags;

            // Lists are handled before member lookup, so a list's own fields and properties can't
            // be addressed by name.
            if (serializable is IList) {
                Type genericType = null;

                // A generic list takes its first type argument as the element type and an array
                // takes its element type; a non-generic IList is refused.
                if (type.IsGenericType) {
                    Type[] params_ = type.GetGenericArguments();
                    if (params_ == null || params_.Length == 0) {
                        Logger.LogError("DataSerializer.ParseConfigurations() error : " + type.ToString() + "." + configName + "'s generic argument is empty !!!");
                        return false;
                    }
                    genericType = params_[0];
                }
                else
                    if (type.IsArray) {
                        genericType = type.GetElementType();
                    }
                    else {
                        Logger.LogError("DataSerializer.ParseConfigurations() error : " + type.ToString() + "." + configName + " is not generic type !!!");
                        return false;
                    }

                IList list = serializable as IList;

                // With no dot, the whole remaining name is the index, and configName keeps that
                // text.
                string strIndex = configName;
                if (idx != -1) {
                    strIndex = configName.Substring(0, idx);
                    configName = configName.Substring(idx + 1);
                }
                int index;
                // A non-numeric first segment fails the whole load, unlike an unknown member name.
                if (!Int32.TryParse(strIndex, out index)) {
                    Logger.LogError("DataSerializer.ParseConfigurations() parse error : " + type.ToString() + "." + configName + " must have index !!!");
                    return false;
                }
                while (list.Count <= index) {
                    // Strings start as null; Activator.CreateInstance on any other type with no
                    // parameterless constructor throws here.
                    list.Add(genericType == typeof(string) ? null : Activator.CreateInstance(genericType));
                }
                // Strings, value types and enums are converted and stored directly. Class elements
                // are created when still null and then receive the rest of the path.
                if (list[index] is string || genericType == typeof(string) || !genericType.IsClass) {
                    list[index] = Convert.ChangeType(configValue, genericType);
                    return true;
                }
                else {
                    if (list[index] == null) {
                        list[index] = Activator.CreateInstance(genericType);
                    }
                    return ParseConfigurations(list[index], configName, configValue, tag, includeUntagged, includeNoAttr);
                }
            }
            
            if (idx == -1) {
                // A field takes precedence over a property of the same name.
                FieldInfo field = type.GetField(configName);
                
                if (field != null) {
                    // A member that is found but not accepted by the tag check is left unchanged
                    // and still counts as success.
                    if (includeNoAttr ||
                        HasTag(field.GetCustomAttributes(typeof(DataSerializable), true) as DataSerializable[], tag, out tags, includeUntagged)) {
                        object converted = null;
                        if (field.FieldType.IsEnum) {
                            if (!ParseEnum(field.FieldType, configValue, out converted)) {
                                return false;
                            }
                        }
                        else {
                            converted = Convert.ChangeType(configValue, field.FieldType);
                        }
                        field.SetValue(serializable, converted);
                    }
                    return true;
                }
                
                PropertyInfo prop = type.GetProperty(configName);
                if (prop != null) {
                    if (includeNoAttr ||
                        HasTag(prop.GetCustomAttributes(typeof(DataSerializable), true) as DataSerializable[], tag, out tags, includeUntagged)) {
                        object converted = null;
                        if (prop.PropertyType.IsEnum) {
                            if (!ParseEnum(prop.PropertyType, configValue, out converted)) {
                                return false;
                            }
                        }
                        else {
                            converted = Convert.ChangeType(configValue, prop.PropertyType);
                        }
                        prop.SetValue(serializable, converted, null);
                    }
                    return true;
                }

                // Names that match neither a field nor a property go to an ISerializableContainer,
                // which may accept keys that have no member of their own.
                ISerializableContainer container = serializable as ISerializableContainer;
                if (container != null) {
                    if (container.ParseCustomConfiguration(configName, configValue, tag)) {
                        return true;
                    }
                }
            }
            else {
                // Splits off the first segment. Only class-typed members are descended into; for a
                // struct member, the path falls through to the warning below.
                string name = configName.Substring(0, idx);
                configName = configName.Substring(idx + 1);

                FieldInfo field = type.GetField(name);
                if (field != null && field.FieldType.IsClass) {
                    return ParseConfigurations(field.GetValue(serializable), configName, configValue, tag, includeUntagged, includeNoAttr);
                }
                PropertyInfo prop = type.GetProperty(name);
                if (prop != null && prop.PropertyType.IsClass) {
                    return ParseConfigurations(prop.GetValue(serializable, null), configName, configValue, tag, includeUntagged, includeNoAttr);
                }
            }
            // Missing members are tolerated: the warning is logged and loading continues with the
            // next key.
            Logger.LogWarning("NorneFen.DataSerializer.ParseConfigurations() warning : field/property '" + configName + "' not exist !!!");
            return true;
        }

        /// <summary>
        /// Captures the current values of every listed component, including disabled ones, as the
        /// default set, using an empty tag. DataProxy components first copy their state into the
        /// proxy, so the proxy values are what gets read.
        /// </summary>
        public void SetupDefaultConfigurations() {

            defaultConfigurations.Clear();

            foreach (MonoBehaviour serializeable in componentsToSerialize) {
                if (!serializeable) {
                    continue;
                }
                DataProxy proxy = serializeable as DataProxy;
                if (proxy) {
                    proxy.SerializeToProxy();
                }
                SerializeInfo info = new SerializeInfo();
                info.configList = defaultConfigurations;
                info.configDict = null;
                info.defaultConfigs = null;
                info.tag = string.Empty;
                info.includeUntagged = includeUntagged;
                // The GameObject name is the key prefix, matching the component lookup used when
                // loading.
                SerializeToDict(serializeable, serializeable.name, string.Empty, info);
            }
        }

        /// <summary>
        /// Forces every default that matches tag back onto the components; ApplyDefaultToDict adds
        /// nothing here because the dictionary already holds all of them.
        /// </summary>
        public void ApplyDefaultConfigurations(string tag) {
            Dictionary<string, string> configurations = BuildDefaultConfigurations(tag);
            SerializeFromDict(configurations, tag);
        }

        /// <summary>
        /// Selects default entries for tag, comparing tags case-insensitively. With
        /// includeUntagged, an entry is kept when tag is empty, when the entry has no tags, or when
        /// one of its tags matches. Without it, an empty tag keeps everything and any other tag
        /// keeps only matching entries. For example, an entry tagged "Hard" is kept for tag "hard"
        /// in both modes, and an untagged entry is kept for "hard" only with includeUntagged. Two
        /// entries with the same name make Dictionary.Add throw ArgumentException.
        /// </summary>
        public Dictionary<string, string> BuildDefaultConfigurations(string tag) {
            Dictionary<string, string> configurations = new Dictionary<string, string>();
            foreach (DataSerializerConfig entry in defaultConfigurations) {
                if (includeUntagged) {
                    if (tag != string.Empty && entry.tags.Count > 0) {
                        for (int i = 0 ; i < entry.tags.Count ; i++) {
                            if (string.Compare(entry.tags[i], tag, true) == 0) {
                                configurations.Add(entry.name, entry.value);
                                break;
                            }
                        }
                    }
                    else {
                        configurations.Add(entry.name, entry.value);
                    }
                }
                else {
                    if (tag == string.Empty) {
                        configurations.Add(entry.name, entry.value);
                    }
                    else {
                        for (int i = 0 ; i < entry.tags.Count ; i++) {
                            if (string.Compare(entry.tags[i], tag, true) == 0) {
                                configurations.Add(entry.name, entry.value);
                                break;
                            }
                        }
                    }
                }
            }
            return configurations;
        }

        public class ParseInfo {
            public string tag;
            public bool includeUntagged;
        }

        /// <summary>
        /// Finds the component from the first key segment, applies the rest of the path to it, then
        /// lets a DataProxy push the new proxy values back into its own state. A key without a dot
        /// fails the load, while an unknown component name only warns.
        /// </summary>
        private bool ParseConfigurations(string configName, string configValue, Dictionary<string, MonoBehaviour> components, string tag) {

            int idx = configName.IndexOf(".");
            if (idx == -1) {
                Logger.LogError("NorneFen.DataSerializer.ParseConfigurations() error : '" + configName + "' must have component name !!!");
                return false;
            }
            string componentName = configName.Substring(0, idx);

            MonoBehaviour serializeable;
            if (!components.TryGetValue(componentName, out serializeable)) {
                Logger.LogWarning("NorneFen.DataSerializer.ParseConfigurations() warning : component name '" + componentName + "' not exist !!!");
                return true;
            }
            configName = configName.Substring(idx + 1);
            
            if (!ParseConfigurations(serializeable, configName, configValue, tag, includeUntagged, false)) {
                return false;
            }
            DataProxy proxy = serializeable as DataProxy;
            if (proxy) {
                proxy.SerializeFromProxy();
            }
            return true;
        }

        /// <summary>
        /// Writes the current state of every enabled component on an active GameObject into
        /// configurations, leaving out values equal to the defaults for tag. ISerializableContainer
        /// components get PrepareSerialze and DataProxy components refresh their proxy first, so
        /// both are up to date before reflection reads them. tag also serves as the starting tag
        /// list.
        /// </summary>
        public void SerializeToDict(IDictionary<string, string> configurations, string tag) {
            
            Dictionary<string, string> defaultConfigs = BuildDefaultConfigurations(tag);

            foreach (MonoBehaviour serializeable in componentsToSerialize) {
                if (!serializeable || !serializeable.enabled || !serializeable.gameObject.activeSelf) {
                    continue;
                }
                ISerializableContainer container = serializeable as ISerializableContainer;
                if (container != null) {
                    container.PrepareSerialze(tag);
                }
                DataProxy proxy = serializeable as DataProxy;
                if (proxy) {
                    proxy.SerializeToProxy();
                }
                SerializeInfo info = new SerializeInfo();
                info.configList = null;
                info.configDict = configurations;
                info.defaultConfigs = defaultConfigs;
                info.tag = tag;
                info.includeUntagged = includeUntagged;
                SerializeToDict(serializeable, serializeable.name, tag, info);
            }
        }

        /// <summary>
        /// Each key is saved to storage on its own through DataStorageManager.SaveDict.
        /// </summary>
        public void SerializeToStorage(string tag) {
            Dictionary<string, string> dict = new Dictionary<string, string>();
            SerializeToDict(dict, tag);
            DataStorageManager.instance.SaveDict(dict);
        }

        public string SerializeToString(string tag) {
            Dictionary<string, string> dict = new Dictionary<string, string>();
            SerializeToDict(dict, tag);
            return DictToString(dict);
        }

        /// <summary>
        /// A missing or non-text file gives false. An empty or unparsable file gives an empty
        /// dictionary, which still fills in defaults and succeeds.
        /// </summary>
        public bool SerializeFromFile(string path, string tag) {
            Dictionary<string, string> dict = FileToDict(path);
            if (dict == null) {
                return false;
            }
            return SerializeFromDict(dict, tag);
        }

        public bool SerializeFromString(string text, string tag) {
            Dictionary<string, string> dict = StringToDict(text);
            return SerializeFromDict(dict, tag);
        }

        /// <summary>
        /// Adds defaults only for keys the caller hasn't set, so explicit values take precedence
        /// over defaults.
        /// </summary>
        public void ApplyDefaultToDict(Dictionary<string, string> configurations, string tag) {
            if (configurations == null) {
                return;
            }
            Dictionary<string, string> defaultValues = BuildDefaultConfigurations(tag);
            foreach (KeyValuePair<string, string> entry in defaultValues) {
                if (configurations.ContainsKey(entry.Key)) {
                    continue;
                }
                configurations.Add(entry.Key, entry.Value);
            }
        }

        /// <summary>
        /// Works on a copy, so the caller's dictionary isn't extended with defaults. The defaults
        /// fill in keys that were left out at save time because they equalled their default, so a
        /// saved string plus the defaults restores the full state. Stops at the first key that
        /// fails.
        /// </summary>
        public bool SerializeFromDict(Dictionary<string, string> configurations, string tag) {
            
            if (configurations == null) {
                Logger.LogError("NorneFen.DataSerializer.SerializeFromDict() error : no configurations !!!");
                return false;
            }
            Dictionary<string, string> dict = new Dictionary<string, string>(configurations);

            Dictionary<string, MonoBehaviour> components = new Dictionary<string,MonoBehaviour>();
            foreach (MonoBehaviour serializeable in componentsToSerialize) {
                if (!serializeable || !serializeable.enabled || !serializeable.gameObject.activeSelf) {
                    continue;
                }
                // Of two active components with the same GameObject name, the later one takes the name.
                components[serializeable.name] = serializeable;
            }
            ApplyDefaultToDict(dict, tag);

            foreach (KeyValuePair<string, string> entry in dict) {
                if (!ParseConfigurations(entry.Key, entry.Value, components, tag)) {
                    Logger.LogError("NorneFen.DataSerializer.SerializeFromDict() error : ParseConfigurations() error !!!");
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// The key set comes from the components' current state via SerializeToDict, so only keys
        /// whose current value differs from its default for tag are looked up. LoadDict then
        /// replaces each value with the stored one before it is applied.
        /// </summary>
        public void SerializeFromStorage(string tag) {
            Dictionary<string, string> dict = new Dictionary<string, string>();

            SerializeToDict(dict, tag);

            DataStorageManager.instance.LoadDict(dict);
            SerializeFromDict(dict, tag);
        }

    }
}
