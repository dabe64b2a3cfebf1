/*
 * Tests OptionsLogic. SetOptionValue finds an option in a list by its SystemOptionID, stores the
 * value as text and reports whether it found one. FindOptionFromOptions picks an option out of a
 * dictionary.
 */
using System.Collections.Generic;
using TALLENEX.Shared.StruCad;
using TALLENEX.Shared.StruCad.DataContainers;
using TALLENEX.Shared.StruCad.Interfaces;
using Xunit;
using Constants = TALLENEX.Shared.StruCad.Constants;

namespace TALLENEX.Tests.StruCad
{
    public class OptionsLogicTests
    {
        [Fact]
        public void OptionsAreFoundByTheirIdentifierAndSet()
        {
            List<IOption> options = new List<IOption> { new Option { SystemOptionID = 3, Value = "1" }, new Option { SystemOptionID = 8, Value = "x" } };

            // The int 25 is stored as the string "25", and casting 8 to the enum matches the
            // option whose SystemOptionID is 8.
            Assert.True(OptionsLogic.SetOptionValue(options, (Constants.SystemOptionIdentifiers)8, 25));
            Assert.Equal("25", options[1].Value);
            // A null value is stored as null, and the call still reports success.
            Assert.True(OptionsLogic.SetOptionValue<string>(options, (Constants.SystemOptionIdentifiers)3, null));
            Assert.Null(options[0].Value);
            // With no option of id 5, or with a null list, the call returns false.
            Assert.False(OptionsLogic.SetOptionValue(options, (Constants.SystemOptionIdentifiers)5, 1));
            Assert.False(OptionsLogic.SetOptionValue(null, (Constants.SystemOptionIdentifiers)3, 1));

            // Key 8 holds the option with id 3, yet looking up 8 is expected to return options[1],
            // whose SystemOptionID is 8, so the lookup goes by the option's id rather than the
            // dictionary key.
            Dictionary<int, IOption> byKey = new Dictionary<int, IOption> { { 8, options[0] }, { 3, options[1] } };
            Assert.Same(options[1], OptionsLogic.FindOptionFromOptions(byKey, 8));
            Assert.Null(OptionsLogic.FindOptionFromOptions(byKey, 5));
        }
    }
}
