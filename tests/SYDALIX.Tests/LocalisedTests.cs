/*
 * Checks the lookup order of Localised(): a string set through SetLangStrings wins; with an empty
 * set, the built-in English from DefaultLanguageStrings is returned; and a key found in neither
 * comes back unchanged.
 */
using System.Collections.Generic;
using AlteRix;
using Xunit;

namespace SYDALIX.Tests
{
    public class LocalisedTests
    {
        [Fact]
        public void ServerStringThenDefaultEnglishThenKey()
        {
            string key = DisplayStrings.Common.Error;
            string english = DefaultLanguageStrings.LangStrings[key];
            SharedAppManager.Instance.SetLangStrings(new Dictionary<string, string> { { key, "Fehler" } });
            Assert.Equal("Fehler", key.Localised());

            SharedAppManager.Instance.SetLangStrings(new Dictionary<string, string>());
            Assert.Equal(english, key.Localised());
            Assert.Equal("MobileApp:NoSuchKey", "MobileApp:NoSuchKey".Localised());
        }
    }
}
