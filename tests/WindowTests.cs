/*
 * Checks that opening the window fills its controls from the saved XML files and the SQL server.
 * It also checks that the save buttons write dataapi.xml and dataimport.xml. Saved XML is compared
 * after Flat strips formatting.
 */
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace PelvaRix.Tests
{
    [Collection("stands")]
    public class WindowTests
    {
        readonly Stands stands;

        public WindowTests(Stands stands) => this.stands = stands;

        [Fact]
        public void OpenWindowFillsFieldsFromSavedFiles()
        {
            using (var ui = new FormHarness())
            {
                stands.SaveSql(ui);
                stands.SaveBases(ui, "PAIE_ALPHA");
                ui.Save("dataapi.xml", "<item><urlapi>http://127.0.0.1:1/</urlapi><keyapi>k1</keyapi></item>");
                ui.Save("dataimport.xml", "<item><pathimport>/imp</pathimport><pathpaie>/paie</pathpaie></item>");
                ui.Open();
                Assert.Equal(stands.SqlServer, ui.Get<TextBox>("ServeurSQL").Text);
                Assert.Equal("sa", ui.Get<TextBox>("LoginSQL").Text);
                Assert.Equal(Stands.Password, ui.Get<TextBox>("PasswordSQL").Text);
                var list = ui.Get<CheckedListBox>("ListeBaseSage");
                // Every base found on the server is listed, but only the saved one is checked.
                Assert.Equal(new[] { "PAIE_ALPHA", "PAIE_BETA" }, list.Items.Cast<string>());
                Assert.Equal(new[] { "PAIE_ALPHA" }, list.CheckedItems.Cast<string>());
                Assert.Equal("http://127.0.0.1:1/", ui.Get<TextBox>("UrlApiField").Text);
                Assert.Equal("k1", ui.Get<TextBox>("ApiKeyField").Text);
                Assert.Equal("/imp", ui.Get<Label>("pathconnectimport").Text);
                Assert.Equal("/paie", ui.Get<Label>("labelpathpaie").Text);
                Assert.Equal("Version : 1.0.0.0", ui.Get<Label>("versionlabel").Text);
                Assert.Equal("Installer le service d'update automatique", ui.Get<Button>("buttonservice").Text);
                // A clean open must show no message.
                Assert.Empty(ui.Messages);
            }
        }

        [Fact]
        public void SaveApiSettingsWritesDataapiXml()
        {
            using (var ui = new FormHarness())
            {
                ui.Open();
                ui.Get<TextBox>("UrlApiField").Text = "http://127.0.0.1:9/";
                ui.Get<TextBox>("ApiKeyField").Text = "secret";
                Assert.Equal("Configuration API sauvegardé", ui.Press("buttonSaveURL"));
                Assert.Equal("<item><urlapi>http://127.0.0.1:9/</urlapi><keyapi>secret</keyapi></item>", Flat(ui.Read("dataapi.xml")));
            }
        }

        [Fact]
        public void SaveFoldersWritesDataimportXmlOnlyWhenBothAreChosen()
        {
            using (var ui = new FormHarness())
            {
                ui.Open();
                ui.Get<Label>("pathconnectimport").Text = "/imp";
                // With only the import path chosen, saving is refused and no file is written.
                Assert.Equal("Chemin vide veuillez en selectionner un.", ui.Press("savepath"));
                Assert.False(File.Exists(Path.Combine(ui.DataDir, "dataimport.xml")));

                ui.Get<Label>("labelpathpaie").Text = "/paie";
                Assert.Equal("Configuration Sauvergadé", ui.Press("savepath"));
                Assert.Equal("<item><pathimport>/imp</pathimport><pathpaie>/paie</pathpaie></item>", Flat(ui.Read("dataimport.xml")));
            }
        }

        /// <summary>
        /// Reparses the XML and writes it without whitespace, so comparisons ignore indentation and
        /// line breaks in the saved file.
        /// </summary>
        static string Flat(string xml) => System.Xml.Linq.XElement.Parse(xml).ToString(System.Xml.Linq.SaveOptions.DisableFormatting);
    }
}
