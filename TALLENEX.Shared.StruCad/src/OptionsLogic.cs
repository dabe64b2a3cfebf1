/*
 * Finds system options by their SystemOptionID in a list or a dictionary, and sets an option's
 * string value by identifier. A null collection or an unknown ID gives null from the finders, and
 * false from the setter.
 */
using System.Collections.Generic;
using System.Linq;
using TALLENEX.Shared.StruCad.Interfaces;
using TALLENEX.Shared.StruCad.DataContainers;

namespace TALLENEX.Shared.StruCad
{
    public class OptionsLogic
    {
        public OptionsLogic()
        { }

        public static IOption FindOptionFromOptions(List<IOption> options, int identity)
        {
            IOption result = null;
            if (options != null)
            {
                // If several options share the ID, the first one wins.
                result = options.Where(SystemOption => SystemOption.SystemOptionID == identity).FirstOrDefault();
            }

            return result;
        }

        public static IOption FindOptionFromOptions(Dictionary<int, IOption> options, int identity)
        {
            IOption result = null;
            if (options != null)
            {
                // Matches on each value's SystemOptionID, not on the dictionary key.
                var dicPair = options.Where(SystemOption =>
                    {
                        KeyValuePair<int, IOption> outp = SystemOption;
                        return outp.Value.SystemOptionID == identity;
                    }).FirstOrDefault();
                // With no match, FirstOrDefault returns a default pair whose Value is null, so
                // this check turns it into a null result.
                if (dicPair.Value != null)
                {
                    result = dicPair.Value;
                }
            }
            return result;
        }

        public static bool SetOptionValue<T>(List<TALLENEX.Shared.StruCad.Interfaces.IOption> options, Constants.SystemOptionIdentifiers optionIdentifier, T value)
        {
            if (options != null)
            {
                IOption foundOption = FindOptionFromOptions(options, (int)optionIdentifier);
                if (foundOption != null)
                {
                    // Any value is stored through ToString, and null clears the option; both paths
                    // return true.
                    if (value != null)
                    {
                        foundOption.Value = value.ToString();
                    }
                    else
                    {
                        foundOption.Value = null;
                    }
                    return true;
                }
            }
            return false;
        }
    }
}
