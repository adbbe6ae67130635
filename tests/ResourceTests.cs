/*
 * Checks that texts come from the French resources, and that every embedded image name written in
 * the app's .cs and .xaml sources exists in the app assembly. Repository.Root climbs from the test
 * output folder to the folder that contains EvdaRen.
 */
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using EvdaRen.Resources;
using Xunit;

namespace EvdaRen.Tests
{
    public class ResourceTests
    {
        [Fact]
        public void TextsComeFromTheFrenchResources()
        {
            // The culture is set on the AppResources class itself, so every text read after this
            // comes in French.
            AppResources.Culture = new CultureInfo("fr");
            Assert.Equal("Erreur", AppResources.error);
            Assert.False(string.IsNullOrWhiteSpace(AppResources.signInBtn));
            // The text must differ from its own key name.
            Assert.NotEqual("wrongPassword", AppResources.wrongPassword);
        }

        [Fact]
        public void EveryImageNameTheCodeUsesIsEmbedded()
        {
            var source = Path.Combine(Repository.Root, "EvdaRen", "src");
            // Collects each distinct name of the form EvdaRen.Assets.<name>.png or .svg found in
            // the sources.
            var names = Directory.EnumerateFiles(source, "*.*", SearchOption.AllDirectories)
                .Where(f => f.EndsWith(".cs") || f.EndsWith(".xaml"))
                .SelectMany(f => Regex.Matches(File.ReadAllText(f), @"EvdaRen\.Assets\.[\w.]+\.(png|svg)").Select(m => m.Value))
                .Distinct().ToList();
            var assembly = typeof(App).Assembly;

            // Requires a known name to be found, so an empty scan cannot pass Assert.All with no
            // items.
            Assert.Contains("EvdaRen.Assets.logo.png", names);
            Assert.All(names, name => Assert.NotNull(assembly.GetManifestResourceStream(name)));
        }
    }

    internal static class Repository
    {
        public static string Root
        {
            get
            {
                var dir = new DirectoryInfo(System.AppContext.BaseDirectory);
                while (!Directory.Exists(Path.Combine(dir.FullName, "EvdaRen"))) dir = dir.Parent;
                return dir.FullName;
            }
        }
    }
}
