using System.IO;
using System.Windows.Forms;
using Xunit;

namespace PelvaRix.Tests
{
    [Collection("stands")]
    public class ApiTests
    {
        readonly Stands stands;

        public ApiTests(Stands stands) => this.stands = stands;

        [Fact]
        public void TestApiReportsSuccessWrongKeyAndEmptyUrl()
        {
            using (var ui = new FormHarness())
            {
                ui.Open();
                ui.Get<TextBox>("UrlApiField").Text = stands.ApiUrl;
                ui.Get<TextBox>("ApiKeyField").Text = Stands.ApiKey;
                Assert.Equal("Authentification réussi", ui.Press("buttonTestURL"));

                ui.Get<TextBox>("ApiKeyField").Text = "wrong";
                Assert.Equal("Revérifier votre API KEy", ui.Press("buttonTestURL"));

                ui.Get<TextBox>("UrlApiField").Text = "";
                Assert.Equal("Erreur d'URL ou d'identification ", ui.Press("buttonTestURL"));
            }
        }

        [Fact]
        public void ImportWritesTheAbsencesOfEachSavedBase()
        {
            using (var ui = new FormHarness())
            {
                string import = ui.Folder("import");
                stands.SaveApi(ui);
                stands.SaveBases(ui, "PAIE_ALPHA", "PAIE_BETA");
                ui.Save("dataimport.xml", "<item><pathimport>" + import + "</pathimport><pathpaie>" + ui.Folder("paie") + "</pathpaie></item>");
                ui.Open();
                ui.Get<Button>("startimport").PerformClick();

                string sick = Path.Combine(import, "PAIE_ALPHA", "PAIE_ALPHA_RR.txt");
                Assert.True(FormHarness.WaitFor(() => File.Exists(sick) && File.ReadAllLines(sick).Length == 1));
                Assert.Equal(new[] { "0002;MAL;10112026;14112026" }, File.ReadAllLines(sick));
                Assert.Equal(new[] { "0001;CP;01122026;05122026", "0002;RTT;08122026;08122026" },
                    File.ReadAllLines(Path.Combine(import, "PAIE_ALPHA", "PAIE_ALPHA_EV.txt")));
                Assert.Equal(new[] { "B001;CP;21122026;24122026" }, File.ReadAllLines(Path.Combine(import, "PAIE_BETA", "PAIE_BETA_EV.txt")));
                Assert.False(File.Exists(Path.Combine(import, "PAIE_BETA", "PAIE_BETA_RR.txt")));
                Assert.Empty(ui.Messages);
            }
        }

        [Fact]
        public void ImportWithoutImportFolderAsksForOne()
        {
            using (var ui = new FormHarness())
            {
                stands.SaveApi(ui);
                stands.SaveBases(ui, "PAIE_ALPHA");
                ui.Open();
                Assert.Equal("Veuillez selectionner un repertoire et le sauvegarder.", ui.Press("startimport"));
            }
        }
    }
}
