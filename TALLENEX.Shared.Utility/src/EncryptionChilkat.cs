/*
 * Wraps a Chilkat Crypt2 object that is loaded by reflection, to encrypt and decrypt strings with
 * AES-256 and base64 text. Setting Password derives a new key and rebuilds the cipher object.
 * EncryptString and DecryptString build the object on first use if it is still null, from whatever
 * key string is held. Every call into the library goes through InvokeMember or PropertyInfo, so no
 * compile-time reference to its assembly is needed.
 */
using System;

namespace TALLENEX.Shared.Utility
{
    public class EncryptionChilkat
    {
        string lstrSecretKey = string.Empty;
        /// <summary>
        /// Each instance holds its own cipher object. Setting Password on one instance does not
        /// change the key used by the others.
        /// </summary>
        object chillkatobject;
    
        public string Password
        {
            set
            {
                // Only a changed value rebuilds the cipher, so assigning the same password again
                // keeps the current object and does not reload the assembly.
                if (this.lstrSecretKey != value)
                {
                    this.lstrSecretKey = value;
                    chillkatobject = PrepareChillkatObject(this.lstrSecretKey);
                }

            }
        }

        public string EncryptString(string strInput)
        {
            if (chillkatobject == null)
            {
                chillkatobject = PrepareChillkatObject(this.lstrSecretKey);
            }
            object[] args = { strInput };
            // Invokes EncryptStringENC by name; the result is text in the encoding mode set when
            // the object was prepared, which is base64.
            return (string)chillkatobject.GetType().InvokeMember("EncryptStringENC", System.Reflection.BindingFlags.InvokeMethod, null, chillkatobject, args);
        }

        public string DecryptString(string strInput)
        {
            if (chillkatobject == null)
            {
                chillkatobject = PrepareChillkatObject(this.lstrSecretKey);
            }

            object[] args = { strInput };
            // The input must come from an instance whose cipher was prepared from the same
            // password.
            return (string)chillkatobject.GetType().InvokeMember("DecryptStringENC", System.Reflection.BindingFlags.InvokeMethod, null, chillkatobject, args);
        }

        private object PrepareChillkatObject(string password)
        {
            System.Reflection.Assembly assembly = null;
            string exePath = System.Reflection.Assembly.GetExecutingAssembly().Location;

            // IntPtr.Size is 4 in a 32-bit process and 8 in a 64-bit one, and this picks which of
            // the two library files beside the executing assembly is loaded.
            if (IntPtr.Size == 4)
            {
                assembly = System.Reflection.Assembly.LoadFile(System.IO.Path.GetDirectoryName(exePath)+ "\\\\ChilkatDotNet.dll");
            }
            else
            {
                assembly = System.Reflection.Assembly.LoadFile(System.IO.Path.GetDirectoryName(exePath) + "\\\\ChilkatDotNet2.dll");
            }
            object newObject = assembly.CreateInstance("Chilkat.Crypt2");
            object[] args = { "YOUR_CHILKAT_UNLOCK_CODE" };
            newObject.GetType().InvokeMember("UnlockComponent", System.Reflection.BindingFlags.InvokeMethod, null, newObject, args);
            
            System.Reflection.PropertyInfo[] properties = newObject.GetType().GetProperties();
            System.Reflection.PropertyInfo KeyLength = null;
            System.Reflection.PropertyInfo CryptAlgorithm = null;
            System.Reflection.PropertyInfo EncodingMode = null;
            System.Reflection.PropertyInfo SecretKey = null;

            // Finds the four properties by name. If the loaded type lacks any of them, its
            // variable stays null and the matching SetValue call below throws
            // NullReferenceException.
            foreach (System.Reflection.PropertyInfo pInfo in properties)
            {
                 switch (pInfo.Name)
                 {
                     case "KeyLength":
                         KeyLength = pInfo;
                         break;
                     case "CryptAlgorithm":
                         CryptAlgorithm = pInfo;
                         break;
                     case "EncodingMode":
                         EncodingMode = pInfo;
                         break;
                     case "SecretKey":
                         SecretKey = pInfo;
                         break;

                 }
                
            }
            // The algorithm and key length are set first, then the key derived from the password
            // is assigned, then the output encoding.
            CryptAlgorithm.SetValue(newObject, "aes", null);
            KeyLength.SetValue(newObject, 256, null);
            // Reuses the args array, replacing the unlock argument with the password for
            // GenerateSecretKey; the byte array it returns becomes SecretKey.
            args[0] = password;
            byte[] key = newObject.GetType().InvokeMember("GenerateSecretKey", System.Reflection.BindingFlags.InvokeMethod, null, newObject, args) as byte[];
            SecretKey.SetValue(newObject, key, null);
            EncodingMode.SetValue(newObject, "base64", null);
           
            return newObject;

        }
    }
}
