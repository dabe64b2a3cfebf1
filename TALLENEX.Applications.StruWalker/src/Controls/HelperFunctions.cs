/*
 * Exchanges the values of two attributes on every entity and every assembly of each given model,
 * converting each moved value to suit the attribute that receives it. Entities and assemblies go
 * through the same read, convert and write steps in turn.
 */
using System;
using System.Collections.Generic;

namespace TALLENEX.Applications.StruWalker.Controls
{
    static class HelperFunctions
    {
        #region SwapAttributes

        /// <summary>
        /// An item with neither attribute is left untouched; if at least one is present, both keys
        /// are written.
        /// </summary>
        internal static void SwapAttributes(List<StruWalkerModel> models, AttributeDefinition attributeOne, AttributeDefinition attributeTwo)
        {
            foreach (StruWalkerModel model in models)
            {
                foreach (Entity entity in model.Entities)
                {
                    object valueOne = null;
                    object valueTwo = null;
                    bool containsAttributeOne = entity.GetAttribute(attributeOne, out valueOne);
                    bool containsAttributeTwo = entity.GetAttribute(attributeTwo, out valueTwo);

                    int valueOneInt     = 0;
                    int valueTwoInt     = 0;
                    bool valueOneIsInt  = false;
                    // A value counts as an integer when its text parses as Int32: "007" becomes 7,
                    // while "3.5" or a number beyond the Int32 range keeps the original object.
                    if (valueOne != null) { valueOneIsInt = Int32.TryParse(valueOne.ToString(), out valueOneInt); }
                    bool valueTwoIsInt  = false;
                    if (valueTwo != null) { valueTwoIsInt = Int32.TryParse(valueTwo.ToString(), out valueTwoInt); }

                    if (containsAttributeOne || containsAttributeTwo)
                    {
                        // A string-typed target receives the text form, with null becoming an
                        // empty string; any other target receives the parsed int when parsing
                        // succeeded, otherwise the raw object, which may be null. Example:
                        // valueTwo "42" moving into a non-string attribute is stored as the int
                        // 42.
                        entity.SetAttribute(attributeOne.Key, attributeOne.DataType == typeof(string) ? (valueTwo == null ? string.Empty : valueTwo.ToString()) : (valueTwoIsInt ? (object)valueTwoInt : valueTwo));
                        // Both values were read before either write, so this write still sees the
                        // original first value.
                        entity.SetAttribute(attributeTwo.Key, attributeTwo.DataType == typeof(string) ? (valueOne == null ? string.Empty : valueOne.ToString()) : (valueOneIsInt ? (object)valueOneInt : valueOne));
                    }
                }

                // Assemblies repeat the entity steps exactly, with the same conversion rules.
                foreach (Assembly assembly in model.Assemblies)
                {
                    object valueOne = null;
                    object valueTwo = null;
                    bool containsAttributeOne = assembly.GetAttribute(attributeOne, out valueOne);
                    bool containsAttributeTwo = assembly.GetAttribute(attributeTwo, out valueTwo);

                    int valueOneInt     = 0;
                    int valueTwoInt     = 0;
                    bool valueOneIsInt  = false;
                    if (valueOne != null) { valueOneIsInt = Int32.TryParse(valueOne.ToString(), out valueOneInt); }
                    bool valueTwoIsInt  = false;
                    if (valueTwo != null) { valueTwoIsInt = Int32.TryParse(valueTwo.ToString(), out valueTwoInt); }

                    if (containsAttributeOne || containsAttributeTwo)
                    {
                        assembly.SetAttribute(attributeOne.Key, attributeOne.DataType == typeof(string) ? (valueTwo == null ? string.Empty : valueTwo.ToString()) : (valueTwoIsInt ? (object)valueTwoInt : valueTwo));
                        assembly.SetAttribute(attributeTwo.Key, attributeTwo.DataType == typeof(string) ? (valueOne == null ? string.Empty : valueOne.ToString()) : (valueOneIsInt ? (object)valueOneInt : valueOne));
                    }
                }
            }
        }

        #endregion
    }
}
