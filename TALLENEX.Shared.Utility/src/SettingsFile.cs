/*
 * Keeps named settings of mixed types in memory and saves them to, or loads them from, an XML file
 * at FilePath. Write emits one Setting element per entry with its name, its assembly-qualified
 * runtime type and its text value. Read resolves that type name and rebuilds each value with the
 * type's TypeConverter, or as a generic collection from comma-separated text. Both return false
 * instead of throwing. Read adds to the current dictionary instead of replacing it, so a name
 * already present makes it fail unless ClearSettings runs first.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Xml.Linq;

namespace TALLENEX.Shared.Utility
{
    public sealed class SettingsFile
    {

        private string mFilePath = string.Empty;
        /// <summary>
        /// Keys are setting names compared case-sensitively; values keep their runtime type, which
        /// Write records.
        /// </summary>
        private Dictionary<string, object> mSettings = new Dictionary<string, object>();

        public SettingsFile(string filePath)
        {
            mFilePath = filePath;
        }

        public string FilePath
        {
            get { return mFilePath; }
            set { mFilePath = value; }
        }

        public object this[string key]
        {
            // Throws KeyNotFoundException for an unknown key; TryGetSetting is the non-throwing
            // way to read.
            get { return mSettings[key]; }
        }

        public bool HasKey(string key)
        {
            return mSettings.ContainsKey(key);
        }

        public void ClearSettings()
        {
            mSettings.Clear();
        }

        public bool Read()
        {
            try
            {
                // A missing file returns false and leaves the current settings untouched.
                if (File.Exists(mFilePath))
                {
                    var settingsDoc = XElement.Load(mFilePath);

                    //get all the settings
                    var settings = from c in settingsDoc.Elements("Setting") select c;
                    foreach (var item in settings)
                    {
                        // A Setting element without a SettingType attribute throws here, and the
                        // catch turns that into false after earlier entries have already been
                        // added.
                        string typeName = item.Attribute("SettingType").Value;

                        // This is the assembly-qualified name that Write stores; if the type
                        // cannot be resolved, GetType returns null and the entry is skipped.
                        Type valueType = Type.GetType(typeName);
                        if (valueType != null)
                        {
                            object value = null;
                            // Handle value-type basic value types
                            if (valueType.IsValueType)
                            {
                                // Value types, including Area and enums, are rebuilt from the
                                // element text by their TypeConverter. ConvertFromString passes no
                                // context, so AreaConverter reads the text as square meters.
                                var conv = System.ComponentModel.TypeDescriptor.GetConverter(valueType);
                                value = conv.ConvertFromString(item.Value);
                            }
                            // Handle strings
                            else if (valueType == typeof(string))
                            {
                                value = item.Value;
                            }
                            // Handle arrays/collections
                            else if (valueType.GetInterface("ICollection") != null && valueType != typeof(string))
                            {
                                // Only generic collections have an element type; a non-generic
                                // ICollection leaves elemType null, so the setting is skipped.
                                Type elemType = valueType.GetGenericArguments().FirstOrDefault();
                                if (elemType != null)
                                {
                                    Type colType = typeof(ICollection<>).MakeGenericType(new[] { elemType });

                                    // The collection type needs a public parameterless
                                    // constructor; otherwise Activator throws and Read returns
                                    // false.
                                    var colInstance = (System.Collections.ICollection)Activator.CreateInstance(valueType);
                                    var paramExp = Expression.Parameter(valueType);
                                    //In our special place iCol has type ICollection<T> where T is elemType
                                    object iCol = Expression.Lambda(Expression.Convert(paramExp, colType), paramExp).Compile().DynamicInvoke(colInstance);

                                    var conv = System.ComponentModel.TypeDescriptor.GetConverter(elemType);

                                    //NOTE: for sake of simplicity lets assume that elements are comma separated
                                    string[] values = item.Value.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                                    foreach (string str in values)
                                    {
                                        ((dynamic)iCol).Add((dynamic)conv.ConvertFromString(str));
                                    }

                                    value = iCol;
                                }
                            }

                            // A reference type that is neither a generic collection nor handled
                            // above leaves value null and is skipped.
                            if (value != null)
                            {
                                // Dictionary.Add throws on a name that is already present, whether
                                // it is a duplicate in the file or a key loaded earlier, and Read
                                // then returns false.
                                mSettings.Add(item.Attribute("SettingName").Value, value);
                            }
                        }
                    }
                    // True means the file was parsed, even if some entries were skipped.
                    return true;
                }

                return false;
            }
            catch (Exception)
            {
                return false;
            }
        }

        public bool Write()
        {
            try
            {
                // XmlTextWriter creates the file at mFilePath or overwrites an existing one.
                using (var file = new System.Xml.XmlTextWriter(this.mFilePath, System.Text.Encoding.UTF8))
                {
                    file.Formatting = System.Xml.Formatting.Indented;
                    file.Indentation = 4;
                    file.WriteStartDocument();
                    file.WriteStartElement("SettingsFile");
                    file.WriteAttributeString("xmlns:xsi", "http://www.w3.org/2001/XMLSchema-instance");
                    file.WriteAttributeString("xmlns:xsd", "http://www.w3.org/2001/XMLSchema");

                    foreach (var settingKeyValue in mSettings)
                    {
                        file.WriteStartElement("Setting");
                        //Store variable name
                        file.WriteAttributeString("SettingName", settingKeyValue.Key);
                        //IMPORTANT! Store runtime type so deserializer later on will be able to find correct Type constructor!
                        file.WriteAttributeString("SettingType", settingKeyValue.Value.GetType().AssemblyQualifiedName);

                        // Check for and handle collections
                        if (settingKeyValue.Value is System.Collections.ICollection)
                        {
                            //Ok this is our super-simple collection serialization. We store all elements in single comma separated string
                            var sb = new System.Text.StringBuilder();
                            foreach (object element in (System.Collections.ICollection)settingKeyValue.Value)
                            {
                                if (sb.Length > 0)
                                {
                                    sb.Append(',');
                                }

                                // Elements are joined with commas and no escaping, matching the
                                // split in Read.
                                sb.Append(element.ToString());
                            }
                            file.WriteValue(sb.ToString());
                        }
                        // Handle Colors
                        else if (settingKeyValue.Value is System.Drawing.Color)
                        {
                            // Colors are stored as their 32-bit ARGB integer.
                            file.WriteValue(((System.Drawing.Color)settingKeyValue.Value).ToArgb());
                        }
                        //Handle all other values
                        else
                        {
                            // An Area goes through its default ToString, square meters with three
                            // decimals, which is the unit the context-free converter in Read
                            // expects.
                            file.WriteValue(settingKeyValue.Value.ToString());
                        }

                        file.WriteEndElement();
                    }

                    file.WriteEndElement();
                    file.WriteEndDocument();
                }

                return true;
            }
            catch
            {
                // Any I/O or serialization exception is reported as false.
                return false;
            }
        }

        public void AddOrUpdateSetting(string settingName, object value)
        {
            if (mSettings.ContainsKey(settingName))
            {
                mSettings[settingName] = value;
            }
            else
            {
                mSettings.Add(settingName, value);
            }
        }

        /// <summary>
        /// Returns false and sets value to null when the name is absent.
        /// </summary>
        public bool TryGetSetting(string settingName, out object value)
        {
            return mSettings.TryGetValue(settingName, out value);
        }
    }
}
