using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace PelvaRix.Tests
{
    [Collection("stands")]
    public class SqlTests
    {
        readonly Stands stands;

        public SqlTests(Stands stands) => this.stands = stands;

        [Fact]
        public void TestConnectionReportsSuccessWrongPasswordAndEmptyFields()
        {
            using (var ui = new FormHarness())
            {
                ui.Open();
                ui.Get<TextBox>("ServeurSQL").Text = stands.SqlServer;
                ui.Get<TextBox>("LoginSQL").Text = "sa";
                ui.Get<TextBox>("PasswordSQL").Text = Stands.Password;
                Assert.Equal("Connextion Reussi", ui.Press("ConnexionTestButton"));

                ui.Get<TextBox>("PasswordSQL").Text = "wrong";
                Assert.StartsWith("Connexion échouée", ui.Press("ConnexionTestButton"));

                ui.Get<TextBox>("ServeurSQL").Text = "";
                Assert.Equal("Veuillez renseigner le serveur et le login SQL.", ui.Press("ConnexionTestButton"));
            }
        }

        [Fact]
        public void SaveSqlSettingsWritesDatabddXmlAndReloadsTheBases()
        {
            using (var ui = new FormHarness())
            {
                stands.SaveBases(ui, "PAIE_BETA");
                ui.Open();
                Assert.Empty(ui.Get<CheckedListBox>("ListeBaseSage").Items);
                ui.Get<TextBox>("ServeurSQL").Text = stands.SqlServer;
                ui.Get<TextBox>("LoginSQL").Text = "sa";
                ui.Get<TextBox>("PasswordSQL").Text = Stands.Password;
                Assert.Equal("Configuration SQL sauvegardé", ui.Press("SaveSQLConfigButton"));

                Assert.Contains("<serverbdd>" + stands.SqlServer + "</serverbdd>", ui.Read("databdd.xml"));
                Assert.Contains("<loginbdd>sa</loginbdd>", ui.Read("databdd.xml"));
                Assert.Contains("<passwordbdd>" + Stands.Password + "</passwordbdd>", ui.Read("databdd.xml"));
                var list = ui.Get<CheckedListBox>("ListeBaseSage");
                Assert.Equal(new[] { "PAIE_ALPHA", "PAIE_BETA" }, list.Items.Cast<string>());
                Assert.Equal(new[] { "PAIE_BETA" }, list.CheckedItems.Cast<string>());
            }
        }

        [Fact]
        public void SaveBasesWritesExactlyTheCheckedOnes()
        {
            using (var ui = new FormHarness())
            {
                stands.SaveSql(ui);
                ui.Open();
                var list = ui.Get<CheckedListBox>("ListeBaseSage");
                ui.Get<Button>("SaveBaseSageButton").PerformClick();
                Assert.Empty(ui.Messages);
                Assert.False(File.Exists(Path.Combine(ui.DataDir, "datalistbdd.xml")));

                list.SetItemChecked(list.Items.IndexOf("PAIE_ALPHA"), true);
                Assert.Equal("Sauvegarde effectuée.", ui.Press("SaveBaseSageButton"));
                Assert.Equal(new[] { "PAIE_ALPHA" }, System.Xml.Linq.XElement.Load(Path.Combine(ui.DataDir, "datalistbdd.xml")).Elements("base").Select(b => b.Value));
            }
        }

        [Fact]
        public void OpenWindowWithAWrongSavedPasswordSaysSo()
        {
            using (var ui = new FormHarness())
            {
                stands.SaveSql(ui, "wrong");
                ui.Open();
                Assert.StartsWith("Impossible de se connecter au SQL au démarrage.", Assert.Single(ui.Messages));
                Assert.Empty(ui.Get<CheckedListBox>("ListeBaseSage").Items);
            }
        }
    }
}
