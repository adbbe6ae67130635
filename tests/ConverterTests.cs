/*
 * Runs each value converter with the fr-FR culture and a string target type, and checks the text
 * or colour it gives for typed, textual, missing and unknown inputs. Expected dates come from the
 * same instant formatted in the machine's local zone, so the tests hold in any time zone. The last
 * tests deserialize and serialize FullEventItemModel with Newtonsoft.Json to check how pscores
 * reads an object, an empty array or null, and how it is written.
 */
using System;
using System.Globalization;
using EvdaRen.Converters;
using EvdaRen.Models;
using EvdaRen.Settings;
using Newtonsoft.Json;
using Xamarin.Forms;
using Xunit;

namespace EvdaRen.Tests
{
    public class ConverterTests
    {
        /// <summary>
        /// Every converter gets this culture, which is why the expected numbers use a comma, as in
        /// 1,85.
        /// </summary>
        static readonly CultureInfo Fr = CultureInfo.GetCultureInfo("fr-FR");

        static object Convert(IValueConverter converter, object value, object parameter = null)
        {
            // The target type is string for every converter, including the colour one.
            return converter.Convert(value, typeof(string), parameter, Fr);
        }

        // 1735750800 = 2025-01-01 17:00:00 UTC, shown in the machine's own time zone.
        static string Local(string format)
        {
            // The expected text starts from the same instant in UTC and is moved to the local
            // zone, so the assertions do not depend on where the tests run.
            DateTime utc = new DateTime(2025, 1, 1, 17, 0, 0, DateTimeKind.Utc);
            return TimeZoneInfo.ConvertTimeFromUtc(utc, TimeZoneInfo.Local).ToString(format, Fr);
        }

        // Unix times

        [Theory]
        [InlineData(1735750800d)]
        [InlineData("1735750800")]
        public void UnixTime_StringOrDouble_GivesLocalDateTime(object value)
        {
            // A double and the same digits as a string must both give the local date with hours
            // and minutes.
            Assert.Equal(Local("dd.MM.yyyy HH:mm"), Convert(new StringOrDoubleUnixTimeConverter(), value));
        }

        [Fact]
        public void UnixTime_NotANumber_GivesEmpty()
        {
            // Text that is not a number must give an empty string.
            Assert.Equal("", Convert(new StringOrDoubleUnixTimeConverter(), "abc"));
        }

        [Fact]
        public void UnixTime_SecondsAreCutNotRounded()
        {
            // 1735750859 is 59 seconds after 17:00:00, yet the expected text is the 17:00 minute,
            // so the seconds are cut off and not rounded up to 17:01.
            Assert.Equal(Local("dd.MM.yyyy HH:mm"), Convert(new SecondsTruncateConverter(), 1735750859d));
        }

        [Fact]
        public void UnixTime_ToDateOnly()
        {
            // Same instant as above, but only the date part is expected.
            Assert.Equal(Local("dd.MM.yyyy"), Convert(new UnixTimeToDateConverter(), 1735750800d));
        }

        [Theory]
        [InlineData(2730d, "45'")]
        [InlineData(59d, "0'")]
        public void LiveSeconds_ToWholeMinutes(double seconds, string expected)
        {
            // 2730 seconds are 45.5 minutes and show as 45'; 59 seconds show as 0'. Only whole
            // minutes count, and the part below a minute is cut off. The value is passed as a
            // nullable double.
            Assert.Equal(expected, Convert(new UnixTimeToTimeSpanMinutesConverter(), (double?)seconds));
        }

        // Dictionary lookups and colours

        [Theory]
        [InlineData((short)1)]
        [InlineData(1)]
        [InlineData("1")]
        public void SettingsDictionary_LooksUpShortIntOrText(object status)
        {
            // The key 1 as a short, an int or a string must reach the same entry of the
            // dictionary, which is passed as the converter parameter.
            Assert.Equal(MainSettings.BetStatuses[1], Convert(new SettingsDictionaryValueConverter(), status, MainSettings.BetStatuses));
        }

        [Fact]
        public void SettingsDictionary_UnknownOrNull_GivesEmpty()
        {
            var converter = new SettingsDictionaryValueConverter();
            // A key missing from the dictionary and a null value both give an empty string.
            Assert.Equal("", Convert(converter, (short)99, MainSettings.BetTypes));
            Assert.Equal("", Convert(converter, null, MainSettings.BetTypes));
        }

        [Fact]
        public void BetStatusColor_FromSettings()
        {
            var converter = new BetStatusColorConverter();
            Assert.Equal(Color.LightGreen, Convert(converter, (short)1));
            Assert.Equal(Color.Red, Convert(converter, (short)2));
            // Statuses 1 and 2 give green and red; an unmapped status such as 77 gives white.
            Assert.Equal(Color.White, Convert(converter, (short)77));
        }

        // Text

        [Fact]
        public void Capitalize_OnlyFirstLetter()
        {
            // Only the first character is upper-cased; the second word stays lower case.
            Assert.Equal("Live casino", Convert(new StringFirstLetterCapitalizeConverter(), "live casino"));
        }

        [Fact]
        public void Brackets_AroundNonEmptyText()
        {
            Assert.Equal("(Corners)", Convert(new StringBracketsConverter(), "Corners"));
            // Null gives an empty string, not a pair of empty brackets.
            Assert.Equal("", Convert(new StringBracketsConverter(), null));
        }

        [Fact]
        public void Prefix_BeforeValue()
        {
            // The parameter is the prefix, and the double 1.85 is formatted with the French comma.
            Assert.Equal("Cote : 1,85", Convert(new StringWithPrefixConverter(), 1.85, "Cote : "));
        }

        [Fact]
        public void Teams_JoinedWithDash()
        {
            var converter = new TeamsIntoStringConverter();
            Assert.Equal("PSG - OM", Convert(converter, new[] { "PSG", "OM" }));
            // An array holding only an empty name gives an empty string, with no dash.
            Assert.Equal("", Convert(converter, new[] { "" }));
        }

        [Theory]
        [InlineData(1.85f, "1,85")]
        [InlineData("1.85", "1,85")]
        [InlineData(null, "")]
        public void Coef_FloatOrCartText(object rate, string expected)
        {
            // The string "1.85" is read with a dot, and the float and the string are both shown
            // with a comma. Null gives an empty string.
            Assert.Equal(expected, Convert(new CoefToLabelConverter(), rate));
        }

        // EmptyArrayOrDictionaryConverter

        [Fact]
        public void Pscores_ObjectIsRead()
        {
            // A JSON object under pscores is read into dictionary entries keyed by its property
            // names.
            var e = JsonConvert.DeserializeObject<FullEventItemModel>("{\"pscores\":{\"1\":{\"SCORE_ONE\":\"1\",\"SCORE_TWO\":\"0\"}}}");
            Assert.Equal("1", e.pscores["1"].SCORE_ONE);
            Assert.Equal("0", e.pscores["1"].SCORE_TWO);
        }

        [Theory]
        [InlineData("[]")]
        [InlineData("null")]
        public void Pscores_EmptyArrayOrNull_IsEmptyDictionary(string json)
        {
            // An empty JSON array and a JSON null must both give an empty dictionary rather than
            // null.
            var e = JsonConvert.DeserializeObject<FullEventItemModel>("{\"pscores\":" + json + "}");
            Assert.NotNull(e.pscores);
            Assert.Empty(e.pscores);
        }

        [Fact]
        public void Pscores_WrittenAsObject()
        {
            var e = new FullEventItemModel { pscores = new FullEventItemModel.PScore() };
            // An empty PScore is written as an empty JSON object, not as an array.
            Assert.Contains("\"pscores\":{}", JsonConvert.SerializeObject(e));
        }
    }
}
