/*
 * Provides the settings window for the SQL server connection, the API address and key, the chosen
 * databases and two folder paths, and launches manual sync, export, update checks and installation
 * of the update service. Each setting group is saved to its own small XML file through AppPaths
 * and read back by LoadBaseSageSQL. LoadBaseSageSQL runs at load and after each SQL save. It
 * refills every field from disk and then queries the server for the databases the login can open.
 * The sync, export and update actions are handed to a WithoutFOrm instance created per click.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;
using System.Windows.Forms;
using System.Xml;
using Ionic.Zlib;
using Ionic.Zip;
using System.Data.SqlClient;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Configuration.Install;
using System.Reflection;
using System.ServiceProcess;

namespace PelvaRix
{
    /// <summary>
    /// Every handler works on the UI thread. Text boxes and labels hold the working values until a
    /// save button writes them out.
    /// </summary>
    public class FormPrincipal : Form
    {
        private System.ComponentModel.IContainer components;
        private Panel panel1;
        private Button ConnexionTestButton;
        private Button SaveSQLConfigButton;
        private TextBox PasswordSQL;
        private TextBox LoginSQL;
        private TextBox ServeurSQL;
        private Label PasswordSQLLabel;
        private Label LoginSQLLabel;
        private Label ServerSQLLabel;
        private Panel panel2;
        private Label label1;
        /// <summary>
        /// Lists only the databases the saved login can access. The checked entries are what
        /// SaveBaseSage_Click persists.
        /// </summary>
        private CheckedListBox ListeBaseSage;
        private Button SaveBaseSageButton;
        private Button SynchroManuel;
        /// <summary>
        /// Hidden from construction until the first manual sync, then handed to the sync code to
        /// report progress.
        /// </summary>
        private ProgressBar progressBarSynchro;
        private Label Labelurlapi;
        private Panel panel3;
        private TextBox UrlApiField;
        private Button buttonSaveURL;
        private Button buttonTestURL;
        private TextBox ApiKeyField;
        private Label label2;
        private Panel panel4;
        private Label label3;
        private Label label4;
        private Button savepath;
        /// <summary>
        /// Serves as the store for the chosen folder, since it has no text box. savepath_Click
        /// rejects it when empty.
        /// </summary>
        private Label pathconnectimport;
        private Button parcourir;
        private Button startimport;
        /// <summary>
        /// Replaced with a fresh dialog on each browse click.
        /// </summary>
        private FolderBrowserDialog folderBrowserDialog1;
        private Button checkMAJ;
        private Label versionlabel;
        private Label label5;
        private Button pathpaie;
        /// <summary>
        /// Holds the second chosen folder the same way pathconnectimport does.
        /// </summary>
        private Label labelpathpaie;
        private Button buttonservice;
        private FolderBrowserDialog folderBrowserDialog2;
        private FileSystemWatcher fileSystemWatcher1;
        private Panel panel5;
        private Button button1;
        private TextBox portproxy;
        private Label labelportproxy;
        private Label labelurlproxy;
        private TextBox httpproxy;
        private Label label6;

        public FormPrincipal()
        {
            InitializeComponent();
            progressBarSynchro.Hide();
        }
        /// <summary>
        /// The data directory must exist before LoadBaseSageSQL looks for its XML files. The
        /// service button's caption is chosen from whether the update service is already installed,
        /// so one button can both install and uninstall.
        /// </summary>
        private void Form1_Load(Object sender, EventArgs e)
        {
            AppPaths.EnsureDataDirectory(true);
            string version = Application.ProductVersion;
            versionlabel.Text = "Version : " + version;

            LoadBaseSageSQL();

            if (CheckService("UpdateinterfacePelvaRix"))
            {
                //service already installed
                buttonservice.Text = "Désinstaller le service d'update automatique";
            }
            else
            {
                buttonservice.Text = "Installer le service d'update automatique";
            }

        }
        /// <summary>
        /// Uses "Test" mode so that success and failure both show a message. The connection is
        /// closed at once because only reachability matters here.
        /// </summary>
        private void TestSQLConnexion_Click(Object sender, EventArgs e)
        {
            SqlConnection cnn = ConnecteSQL(ServeurSQL.Text, LoginSQL.Text, PasswordSQL.Text, "master", "Test");
            if (cnn != null) CloseConnexionSQL(cnn);
        }

        /// <summary>
        /// Saving reloads everything from disk. The database list is re-queried with the new
        /// credentials, and unsaved edits in the API or path fields are replaced by their saved
        /// values.
        /// </summary>
        private void SaveSQLConfiguration_Click(Object sender, EventArgs e)
        {
            fnWriteXMLbdd(ServeurSQL.Text, LoginSQL.Text, PasswordSQL.Text);
            LoadBaseSageSQL();
            MessageBox.Show("Configuration SQL sauvegardé");
        }

        /// <summary>
        /// Each XML file is optional. A missing file leaves its values as empty strings, and a
        /// repeated element keeps only its last value. The database query uses "Exec" mode, so a
        /// failed connection at startup shows one message and leaves the list untouched.
        /// </summary>
        private void LoadBaseSageSQL()
        {
            String serveurbddxml = "", loginbddxml = "", passwordbddxml = "";
            string apikeyxml = "", apiurlxml = "", pathimportxml="", pathpaiexml="";
            var dataPath = AppPaths.DataFile("databdd.xml");
            if (File.Exists(dataPath))
            {
                // Scans every node and captures the text of matching elements. The element names
                // must match those written by fnWriteXMLbdd.
                XmlReader xmlReader = XmlReader.Create(dataPath);
                while (xmlReader.Read())
                {
                    if ((xmlReader.NodeType == XmlNodeType.Element) && (xmlReader.Name == "serverbdd")) serveurbddxml = xmlReader.ReadString();
                    if ((xmlReader.NodeType == XmlNodeType.Element) && (xmlReader.Name == "loginbdd")) loginbddxml = xmlReader.ReadString();
                    if ((xmlReader.NodeType == XmlNodeType.Element) && (xmlReader.Name == "passwordbdd")) passwordbddxml = xmlReader.ReadString();
                }
                xmlReader.Close();
            }
            var dataapipath = AppPaths.DataFile("dataapi.xml");
            if (File.Exists(dataapipath))
            {
                XmlReader xmlReader = XmlReader.Create(dataapipath);
                while (xmlReader.Read())
                {
                    if ((xmlReader.NodeType == XmlNodeType.Element) && (xmlReader.Name == "urlapi")) apiurlxml = xmlReader.ReadString();
                    if ((xmlReader.NodeType == XmlNodeType.Element) && (xmlReader.Name == "keyapi")) apikeyxml = xmlReader.ReadString();

                }
                xmlReader.Close();
            }

            var dataimportpath = AppPaths.DataFile("dataimport.xml");
            if (File.Exists(dataimportpath))
            {
                XmlReader xmlReader = XmlReader.Create(dataimportpath);
                while (xmlReader.Read())
                {
                    if ((xmlReader.NodeType == XmlNodeType.Element) && (xmlReader.Name == "pathimport")) pathimportxml = xmlReader.ReadString();
                    if ((xmlReader.NodeType == XmlNodeType.Element) && (xmlReader.Name == "pathpaie")) pathpaiexml = xmlReader.ReadString();

                }
                xmlReader.Close();
            }


            var datalistbddpath = AppPaths.DataFile("datalistbdd.xml");
            // Names saved by fnWriteXMLlistbdd. They decide which listed databases start checked.
            List<String> basechecked = new List<String>();
            if (File.Exists(datalistbddpath))
            {
                XmlReader xmlReader = XmlReader.Create(datalistbddpath);
                while (xmlReader.Read())
                {
                    if ((xmlReader.NodeType == XmlNodeType.Element) && (xmlReader.Name == "base")) basechecked.Add(xmlReader.ReadString());
                }
                xmlReader.Close();
            }

            ServeurSQL.Text = serveurbddxml;
            LoginSQL.Text = loginbddxml;
            PasswordSQL.Text = passwordbddxml;

            ApiKeyField.Text = apikeyxml;
            UrlApiField.Text = apiurlxml;

            pathconnectimport.Text = pathimportxml;
            labelpathpaie.Text = pathpaiexml;

            // The database list is only loaded when server and login are non-empty; otherwise
            // nothing is queried and the list keeps its previous items.
            if (serveurbddxml != "" && loginbddxml != "")
            {
                SqlConnection cnn = ConnecteSQL(serveurbddxml, loginbddxml, passwordbddxml, "master", "Exec");
                if (cnn != null && cnn.State == ConnectionState.Open)
                {
                    try
                    {
                        // Excludes the four system databases. has_dbaccess is cast to nvarchar so
                        // column 2 can be read with GetString and compared with "1".
                        var sqlCommand = new SqlCommand("select  d1.database_id,name, cast(has_dbaccess(db_name(database_id)) as nvarchar(2)) from sys.databases as d1 where     name NOT IN ('master', 'tempdb', 'model', 'msdb') ", cnn);
                        var sqlReader = sqlCommand.ExecuteReader();
                        // Cleared only after the query succeeds, so a failed query keeps the
                        // previous items.
                        ListeBaseSage.Items.Clear();
                        Boolean isChecked = false;
                        while (sqlReader.Read())
                        {
                            isChecked = false;
                            // Exact, case-sensitive match. A saved name that no longer appears in
                            // the query is not shown, and it drops out of the file at the next
                            // save.
                            foreach (String baseSagechoose in basechecked) { if (baseSagechoose == sqlReader.GetString(1)) { isChecked = true; } };
                            // Databases the login cannot open are skipped entirely rather than
                            // shown unchecked.
                            if (sqlReader.GetString(2) == "1")
                                ListeBaseSage.Items.Add(sqlReader.GetString(1), isChecked);
                        }
                        sqlReader.Close();
                    }
                    catch (Exception)
                    {
                        MessageBox.Show("Erreur lors du chargement des bases SQL. Vérifiez la connexion.");
                    }
                    finally
                    {
                        // Runs whether reading succeeds or throws, so the connection opened above
                        // is always released here.
                        CloseConnexionSQL(cnn);
                    }
                }
            }
        }
        //Sauvegarde base SAGe
        private void SaveBaseSage_Click(Object sender, EventArgs e)
        {
            // With nothing checked, no file is written and the previously saved list stays in
            // force.
            if (ListeBaseSage.CheckedItems.Count > 0)
            {
                List<String> basesagelist = new List<String>();
                for (int i = 0; i < ListeBaseSage.CheckedItems.Count; i++)
                {
                    basesagelist.Add(ListeBaseSage.CheckedItems[i].ToString());
                }
                fnWriteXMLlistbdd(basesagelist);
                MessageBox.Show("Sauvegarde effectuée.");
            }
        }
        /// <summary>
        /// Returns an open connection that the caller must pass to CloseConnexionSQL, or null on
        /// blank server or login or on any open failure. Mode only controls messages: "Test"
        /// reports success and failure, "Exec" reports failure, and any other value is silent. The
        /// 5-second timeout keeps an unreachable server from freezing the window for long.
        /// </summary>
        private SqlConnection ConnecteSQL(string SQLServer, string LoginSQL, string PasswordSQL, string CatalogDataBase, string Mode)
        {
            if (string.IsNullOrWhiteSpace(SQLServer) || string.IsNullOrWhiteSpace(LoginSQL))
            {
                if (Mode == "Test") MessageBox.Show("Veuillez renseigner le serveur et le login SQL.");
                return null;
            }
            SqlConnectionStringBuilder builder = new SqlConnectionStringBuilder();
            builder.DataSource = SQLServer;
            // Null catalog and password become empty strings, because the builder's setters take
            // strings.
            builder.InitialCatalog = CatalogDataBase ?? "";
            builder.UserID = LoginSQL;
            builder.Password = PasswordSQL ?? "";
            builder.ConnectTimeout = 5;
            SqlConnection cnn = new SqlConnection(builder.ConnectionString);

            try
            {
                cnn.Open();
                if (Mode == "Test") MessageBox.Show("Connextion Reussi");
                return cnn;
            }
            catch (Exception)
            {
                // A connection that failed to open is disposed here, so callers that get null have
                // nothing to release.
                try { cnn.Dispose(); } catch { }
                if (Mode == "Test")
                {
                    MessageBox.Show("Connexion échouée (serveur injoignable ou identifiants incorrects).\nDélai d'attente dépassé ou erreur SQL.");
                }
                else if (Mode == "Exec")
                {
                    MessageBox.Show("Impossible de se connecter au SQL au démarrage.\nVérifiez le serveur / login / mot de passe, ou laissez les champs vides.");
                }
                return null;
            }
        }
        /// <summary>
        /// Accepts null and swallows close or dispose errors, so it can sit in a finally block
        /// without masking the original exception.
        /// </summary>
        private void CloseConnexionSQL(SqlConnection cnn)
        {
            if (cnn == null) return;
            try { if (cnn.State != ConnectionState.Closed) cnn.Close(); } catch { }
            try { cnn.Dispose(); } catch { }
        }
        //synchro
        private void SynchroManuel_Click(Object sender, EventArgs e)
        {
            progressBarSynchro.Show();
            progressBarSynchro.Value = 0;
            WithoutFOrm synchro = new WithoutFOrm();
            synchro.synchroData(true, progressBarSynchro);
        }
       /// <summary>
       /// The relative path is resolved against the client's BaseAddress. The body is read and
       /// discarded. The raw status code is returned, since GetAsync does not throw on 401 or 404.
       /// </summary>
       private static async Task<int> GetTestApi(HttpClient client)
        {
            var url = "/api/test";
            HttpResponseMessage response = await client.GetAsync(url);
            await response.Content.ReadAsStringAsync();
            return (int)response.StatusCode;
        }

        private async Task TestApi()
        {
            var client = new HttpClient();
            // Add an Accept header for JSON format.
            client.DefaultRequestHeaders.Accept.Clear();
            client.DefaultRequestHeaders.Add("X-API-Key", ApiKeyField.Text);
            
            client.DefaultRequestHeaders.Add("version", Application.ProductVersion);
            client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
            client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));

            try
            {
                // An empty or relative URL makes the Uri constructor throw. That is caught below,
                // along with network errors, and reported as one generic message.
                client.BaseAddress = new Uri(UrlApiField.Text);
                int status = await GetTestApi(client);
                if (status == 200) MessageBox.Show("Authentification réussi");
                else if (status == 401) MessageBox.Show("Revérifier votre API KEy");
                else MessageBox.Show("Revérifier votre URL ");
            }
            catch (Exception)
            {
                MessageBox.Show("Erreur d'URL ou d'identification ");
            }
        }
        /// <summary>
        /// The returned task is not awaited. The handler returns at the first await, and the result
        /// message appears later on the UI thread.
        /// </summary>
        private void TestURLApi_Click(Object sender, EventArgs e)
        {
            TestApi();
        }
        /// <summary>
        /// Saves exactly what is typed, without testing it first.
        /// </summary>
        private void SaveURLApi_Click(Object sender, EventArgs e)
        {
            fnWriteXMLapi(UrlApiField.Text, ApiKeyField.Text);
            MessageBox.Show("Configuration API sauvegardé");
        }

        private void label3_Click(object sender, EventArgs e)
        {

        }
        /// <summary>
        /// Both folders must be chosen before either is saved. An empty label for either one blocks
        /// the whole save.
        /// </summary>
        private void savepath_Click(object sender, EventArgs e)
        {
            if(pathconnectimport.Text=="" || labelpathpaie.Text == "")
            {
                MessageBox.Show("Chemin vide veuillez en selectionner un.");
            }
            else
            {
                fnWriteXMLimport(pathconnectimport.Text, labelpathpaie.Text);
                MessageBox.Show("Configuration Sauvergadé");
            }
            
        }

        private void label4_Click(object sender, EventArgs e)
        {

        }
        private void parcourir_Click(object sender, EventArgs e)
        {
            folderBrowserDialog1 = new FolderBrowserDialog();
            if (folderBrowserDialog1.ShowDialog() == DialogResult.OK){ pathconnectimport.Text = folderBrowserDialog1.SelectedPath;}
        }
        private void folderBrowserDialog1_HelpRequest(object sender, EventArgs e)
        {

        }
        /// <summary>
        /// Runs the export through WithoutFOrm.GenerateExport with true.
        /// </summary>
        private void startimport_Click(object sender, EventArgs e)
        {
            WithoutFOrm synchro = new WithoutFOrm();
            synchro.GenerateExport(true);
        }

        
        /// <summary>
        /// Rebuilds the whole file under an &lt;item&gt; root on each save. The password is written
        /// as plain element text, as the reader in LoadBaseSageSQL expects.
        /// </summary>
        private void fnWriteXMLbdd(string serveurbdd, string loginbdd, string passwordbdd)
        {

            XmlDocument xdoc = new XmlDocument();
            xdoc.LoadXml("<item></item>");

            // Create and add new childs.
            XmlElement parentNode1 = xdoc.CreateElement("serverbdd");
            parentNode1.InnerText = serveurbdd;
            xdoc.DocumentElement.AppendChild(parentNode1);

            XmlElement parentNode2 = xdoc.CreateElement("loginbdd");
            parentNode2.InnerText = loginbdd;
            xdoc.DocumentElement.AppendChild(parentNode2);


            XmlElement parentNode3 = xdoc.CreateElement("passwordbdd");
            parentNode3.InnerText = passwordbdd;
            xdoc.DocumentElement.AppendChild(parentNode3);

            AppPaths.SaveXmlDocument(xdoc, "databdd.xml");
        }

        /// <summary>
        /// The element names urlapi and keyapi are the ones LoadBaseSageSQL looks for in
        /// dataapi.xml.
        /// </summary>
        private void fnWriteXMLapi(string urlapi, string keyapi)
        {
            XmlDocument xdoc = new XmlDocument();
            xdoc.LoadXml("<item></item>");
            // Create and add new childs.
            XmlElement parentNode1 = xdoc.CreateElement("urlapi");
            parentNode1.InnerText = urlapi;
            xdoc.DocumentElement.AppendChild(parentNode1);

            XmlElement parentNode2 = xdoc.CreateElement("keyapi");
            parentNode2.InnerText = keyapi;
            xdoc.DocumentElement.AppendChild(parentNode2);

            AppPaths.SaveXmlDocument(xdoc, "dataapi.xml");
        }

        /// <summary>
        /// The literal "Parcourir" is saved as an empty string. For example, ("Parcourir",
        /// "D:\\Paie") writes an empty pathimport and pathpaie "D:\\Paie".
        /// </summary>
        private void fnWriteXMLimport(string pathimport, string pathpaie)
        {
            XmlDocument xdoc = new XmlDocument();
            xdoc.LoadXml("<item></item>");
            if(pathimport == "Parcourir") { pathimport = ""; }
            XmlElement parentNode1 = xdoc.CreateElement("pathimport");
            parentNode1.InnerText = pathimport;
            xdoc.DocumentElement.AppendChild(parentNode1);

            if (pathpaie == "Parcourir") { pathpaie = ""; }
            XmlElement parentNode2 = xdoc.CreateElement("pathpaie");
            parentNode2.InnerText = pathpaie;
            xdoc.DocumentElement.AppendChild(parentNode2);

            AppPaths.SaveXmlDocument(xdoc, "dataimport.xml");
        }
        

        /// <summary>
        /// Writes one &lt;base&gt; element per name, in checked-item order. The previous file is
        /// fully replaced.
        /// </summary>
        private void fnWriteXMLlistbdd(List<String> bddlist)
        {

            XmlDocument xdoc = new XmlDocument();
            xdoc.LoadXml("<item></item>");


            foreach (String bddsage in bddlist)
            {
                XmlElement parentNode = xdoc.CreateElement("base");
                parentNode.InnerText = bddsage;
                xdoc.DocumentElement.AppendChild(parentNode);
            }
            AppPaths.SaveXmlDocument(xdoc, "datalistbdd.xml");
        }

        /// <summary>
        /// Delegates the update check to WithoutFOrm.AutoMAJ with true.
        /// </summary>
        private void ButtonCheckMAJ(object sender, EventArgs e)
        {
            
            WithoutFOrm synchro = new WithoutFOrm();
            synchro.AutoMAJ(true);
        }

        /// <summary>
        /// Sets the second folder label. The value reaches disk only through savepath_Click.
        /// </summary>
        private void pathpaie_Click(object sender, EventArgs e)
        {
            folderBrowserDialog1 = new FolderBrowserDialog();
            if (folderBrowserDialog1.ShowDialog() == DialogResult.OK) { labelpathpaie.Text = folderBrowserDialog1.SelectedPath; }
        }

        /// <summary>
        /// Matches the service name exactly and case-sensitively against installed Windows
        /// services; where the host has no service manager (Mono), the service is not installed.
        /// </summary>
        private static bool CheckService(string ServiceName)
        {
            ServiceController[] services;
            try { services = ServiceController.GetServices(); }
            catch (NotImplementedException) { return false; }
            bool isServiceExist = false;
            foreach (ServiceController controller in services)
            {
                // Scans the whole list without stopping early. The flag only turns on, so one
                // match is enough.
                if (controller.ServiceName == ServiceName && !isServiceExist) isServiceExist = true;
            }
            return isServiceExist;
        }
        /// <summary>
        /// Toggles the service from its current installed state: "/u" uninstalls the installers in
        /// this executable, and the other branch installs them. The caption changes only when
        /// InstallHelper returns normally. Any exception, such as missing administrator rights,
        /// leaves the caption as it was and shows the guidance message.
        /// </summary>
        private void buttonservice_Click(object sender, EventArgs e)
        {
            //check current state if service is exist, install or uninstall
            if (CheckService("UpdateinterfacePelvaRix"))
            {
                //service already installed
                try
                {

                    ManagedInstallerClass.InstallHelper(new string[] { "/u", Assembly.GetExecutingAssembly().Location });
                    buttonservice.Text = "Installer le service d'update automatique";
                }
                catch
                {
                    MessageBox.Show("Cela necessite de lancer l'application en tant qu'administrateur, si le soucis persiste faite l'oparation manuellement en vous aidant de la documentation.");
                }

            }
            else
            {
                try
                {
                    ManagedInstallerClass.InstallHelper(new string[] { Assembly.GetExecutingAssembly().Location, "/service" });
                    buttonservice.Text = "Désinstaller le service  d'update automatique";
                }
                catch (Exception)
                {
                    MessageBox.Show("Cela necessite de lancer l'application en tant qu'administrateur, si le soucis persiste faite l'oparation manuellement en vous aidant de la documentation.");
                }


            }
        }

        private void panel5_Paint(object sender, PaintEventArgs e)
        {

        }

        /// <summary>
        /// Disposes the designer container, when present, only on explicit disposal, then lets Form
        /// release the controls.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds every control and places it in its panel, and wires each button to its handler.
        /// Layout is suspended while properties are set and resumed at the end, so positions are
        /// computed once. The watcher's SynchronizingObject is the form, so any events it raises
        /// run on the UI thread.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FormPrincipal));
            this.panel1 = new Panel();
            this.PasswordSQLLabel = new Label();
            this.LoginSQLLabel = new Label();
            this.ServerSQLLabel = new Label();
            this.ConnexionTestButton = new Button();
            this.SaveSQLConfigButton = new Button();
            this.PasswordSQL = new TextBox();
            this.LoginSQL = new TextBox();
            this.ServeurSQL = new TextBox();
            this.panel2 = new Panel();
            this.SaveBaseSageButton = new Button();
            this.label1 = new Label();
            this.ListeBaseSage = new CheckedListBox();
            this.SynchroManuel = new Button();
            this.progressBarSynchro = new ProgressBar();
            this.Labelurlapi = new Label();
            this.panel3 = new Panel();
            this.ApiKeyField = new TextBox();
            this.label2 = new Label();
            this.buttonSaveURL = new Button();
            this.buttonTestURL = new Button();
            this.UrlApiField = new TextBox();
            this.panel4 = new Panel();
            this.labelpathpaie = new Label();
            this.pathpaie = new Button();
            this.label5 = new Label();
            this.startimport = new Button();
            this.savepath = new Button();
            this.pathconnectimport = new Label();
            this.parcourir = new Button();
            this.label4 = new Label();
            this.label3 = new Label();
            this.folderBrowserDialog1 = new FolderBrowserDialog();
            this.checkMAJ = new Button();
            this.versionlabel = new Label();
            this.buttonservice = new Button();
            this.folderBrowserDialog2 = new FolderBrowserDialog();
            this.fileSystemWatcher1 = new FileSystemWatcher();
            this.button1 = new Button();
            this.panel5 = new Panel();
            this.portproxy = new TextBox();
            this.labelportproxy = new Label();
            this.labelurlproxy = new Label();
            this.httpproxy = new TextBox();
            this.label6 = new Label();
            this.panel1.SuspendLayout();
            this.panel2.SuspendLayout();
            this.panel3.SuspendLayout();
            this.panel4.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.fileSystemWatcher1)).BeginInit();
            this.panel5.SuspendLayout();
            this.SuspendLayout();
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.PasswordSQLLabel);
            this.panel1.Controls.Add(this.LoginSQLLabel);
            this.panel1.Controls.Add(this.ServerSQLLabel);
            this.panel1.Controls.Add(this.ConnexionTestButton);
            this.panel1.Controls.Add(this.SaveSQLConfigButton);
            this.panel1.Controls.Add(this.PasswordSQL);
            this.panel1.Controls.Add(this.LoginSQL);
            this.panel1.Controls.Add(this.ServeurSQL);
            this.panel1.Location = new Point(31, 82);
            this.panel1.Name = "panel1";
            this.panel1.Size = new Size(356, 206);
            this.panel1.TabIndex = 0;
            // 
            // PasswordSQLLabel
            // 
            this.PasswordSQLLabel.AutoSize = true;
            this.PasswordSQLLabel.Location = new Point(29, 97);
            this.PasswordSQLLabel.Name = "PasswordSQLLabel";
            this.PasswordSQLLabel.Size = new Size(71, 13);
            this.PasswordSQLLabel.TabIndex = 7;
            this.PasswordSQLLabel.Text = "Mot de passe";
            // 
            // LoginSQLLabel
            // 
            this.LoginSQLLabel.AutoSize = true;
            this.LoginSQLLabel.Location = new Point(26, 63);
            this.LoginSQLLabel.Name = "LoginSQLLabel";
            this.LoginSQLLabel.Size = new Size(33, 13);
            this.LoginSQLLabel.TabIndex = 6;
            this.LoginSQLLabel.Text = "Login";
            // 
            // ServerSQLLabel
            // 
            this.ServerSQLLabel.AutoSize = true;
            this.ServerSQLLabel.Location = new Point(23, 23);
            this.ServerSQLLabel.Name = "ServerSQLLabel";
            this.ServerSQLLabel.Size = new Size(68, 13);
            this.ServerSQLLabel.TabIndex = 5;
            this.ServerSQLLabel.Text = "Serveur SQL";
            // 
            // ConnexionTestButton
            // 
            this.ConnexionTestButton.Location = new Point(26, 162);
            this.ConnexionTestButton.Name = "ConnexionTestButton";
            this.ConnexionTestButton.Size = new Size(117, 23);
            this.ConnexionTestButton.TabIndex = 4;
            this.ConnexionTestButton.Text = "Tester la connexion";
            this.ConnexionTestButton.UseVisualStyleBackColor = true;
            this.ConnexionTestButton.Click += new EventHandler(this.TestSQLConnexion_Click);
            // 
            // SaveSQLConfigButton
            // 
            this.SaveSQLConfigButton.Location = new Point(241, 162);
            this.SaveSQLConfigButton.Name = "SaveSQLConfigButton";
            this.SaveSQLConfigButton.Size = new Size(85, 23);
            this.SaveSQLConfigButton.TabIndex = 3;
            this.SaveSQLConfigButton.Text = "Sauvegarder";
            this.SaveSQLConfigButton.UseVisualStyleBackColor = true;
            this.SaveSQLConfigButton.Click += new EventHandler(this.SaveSQLConfiguration_Click);
            // 
            // PasswordSQL
            // 
            this.PasswordSQL.Location = new Point(108, 97);
            this.PasswordSQL.Name = "PasswordSQL";
            this.PasswordSQL.Size = new Size(201, 20);
            this.PasswordSQL.TabIndex = 2;
            // 
            // LoginSQL
            // 
            this.LoginSQL.Location = new Point(108, 57);
            this.LoginSQL.Name = "LoginSQL";
            this.LoginSQL.Size = new Size(201, 20);
            this.LoginSQL.TabIndex = 1;
            // 
            // ServeurSQL
            // 
            this.ServeurSQL.Location = new Point(108, 17);
            this.ServeurSQL.Name = "ServeurSQL";
            this.ServeurSQL.Size = new Size(201, 20);
            this.ServeurSQL.TabIndex = 0;
            // 
            // panel2
            // 
            this.panel2.Controls.Add(this.SaveBaseSageButton);
            this.panel2.Controls.Add(this.label1);
            this.panel2.Controls.Add(this.ListeBaseSage);
            this.panel2.Location = new Point(31, 294);
            this.panel2.Name = "panel2";
            this.panel2.Size = new Size(356, 195);
            this.panel2.TabIndex = 1;
            // 
            // SaveBaseSageButton
            // 
            this.SaveBaseSageButton.Location = new Point(99, 157);
            this.SaveBaseSageButton.Name = "SaveBaseSageButton";
            this.SaveBaseSageButton.Size = new Size(121, 23);
            this.SaveBaseSageButton.TabIndex = 2;
            this.SaveBaseSageButton.Text = "Sauvegarder ";
            this.SaveBaseSageButton.UseVisualStyleBackColor = true;
            this.SaveBaseSageButton.Click += new EventHandler(this.SaveBaseSage_Click);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new Point(113, 13);
            this.label1.Name = "label1";
            this.label1.Size = new Size(106, 13);
            this.label1.TabIndex = 1;
            this.label1.Text = "Liste des bases sage";
            // 
            // ListeBaseSage
            // 
            this.ListeBaseSage.FormattingEnabled = true;
            this.ListeBaseSage.Location = new Point(40, 45);
            this.ListeBaseSage.Name = "ListeBaseSage";
            this.ListeBaseSage.Size = new Size(277, 94);
            this.ListeBaseSage.TabIndex = 0;
            // 
            // SynchroManuel
            // 
            this.SynchroManuel.Location = new Point(457, 212);
            this.SynchroManuel.Name = "SynchroManuel";
            this.SynchroManuel.Size = new Size(318, 31);
            this.SynchroManuel.TabIndex = 2;
            this.SynchroManuel.Text = "Lancer une synchro";
            this.SynchroManuel.UseVisualStyleBackColor = true;
            this.SynchroManuel.Click += new EventHandler(this.SynchroManuel_Click);
            // 
            // progressBarSynchro
            // 
            this.progressBarSynchro.Location = new Point(457, 255);
            this.progressBarSynchro.Name = "progressBarSynchro";
            this.progressBarSynchro.Size = new Size(316, 23);
            this.progressBarSynchro.TabIndex = 3;
            // 
            // Labelurlapi
            // 
            this.Labelurlapi.AutoSize = true;
            this.Labelurlapi.Location = new Point(121, 6);
            this.Labelurlapi.Name = "Labelurlapi";
            this.Labelurlapi.Size = new Size(49, 13);
            this.Labelurlapi.TabIndex = 4;
            this.Labelurlapi.Text = "URL API";
            // 
            // panel3
            // 
            this.panel3.Controls.Add(this.ApiKeyField);
            this.panel3.Controls.Add(this.label2);
            this.panel3.Controls.Add(this.buttonSaveURL);
            this.panel3.Controls.Add(this.buttonTestURL);
            this.panel3.Controls.Add(this.UrlApiField);
            this.panel3.Controls.Add(this.Labelurlapi);
            this.panel3.Location = new Point(457, 49);
            this.panel3.Name = "panel3";
            this.panel3.Size = new Size(316, 154);
            this.panel3.TabIndex = 5;
            // 
            // ApiKeyField
            // 
            this.ApiKeyField.Location = new Point(15, 74);
            this.ApiKeyField.Name = "ApiKeyField";
            this.ApiKeyField.Size = new Size(280, 20);
            this.ApiKeyField.TabIndex = 9;
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new Point(124, 49);
            this.label2.Name = "label2";
            this.label2.Size = new Size(48, 13);
            this.label2.TabIndex = 8;
            this.label2.Text = "API KEY";
            // 
            // buttonSaveURL
            // 
            this.buttonSaveURL.Location = new Point(220, 119);
            this.buttonSaveURL.Name = "buttonSaveURL";
            this.buttonSaveURL.Size = new Size(75, 23);
            this.buttonSaveURL.TabIndex = 7;
            this.buttonSaveURL.Text = "Sauvegarder";
            this.buttonSaveURL.UseVisualStyleBackColor = true;
            this.buttonSaveURL.Click += new EventHandler(this.SaveURLApi_Click);
            // 
            // buttonTestURL
            // 
            this.buttonTestURL.Location = new Point(15, 119);
            this.buttonTestURL.Name = "buttonTestURL";
            this.buttonTestURL.Size = new Size(75, 23);
            this.buttonTestURL.TabIndex = 6;
            this.buttonTestURL.Text = "Tester";
            this.buttonTestURL.UseVisualStyleBackColor = true;
            this.buttonTestURL.Click += new EventHandler(this.TestURLApi_Click);
            // 
            // UrlApiField
            // 
            this.UrlApiField.Location = new Point(14, 22);
            this.UrlApiField.Name = "UrlApiField";
            this.UrlApiField.Size = new Size(280, 20);
            this.UrlApiField.TabIndex = 5;
            // 
            // panel4
            // 
            this.panel4.Controls.Add(this.labelpathpaie);
            this.panel4.Controls.Add(this.pathpaie);
            this.panel4.Controls.Add(this.label5);
            this.panel4.Controls.Add(this.startimport);
            this.panel4.Controls.Add(this.savepath);
            this.panel4.Controls.Add(this.pathconnectimport);
            this.panel4.Controls.Add(this.parcourir);
            this.panel4.Controls.Add(this.label4);
            this.panel4.Controls.Add(this.label3);
            this.panel4.Location = new Point(460, 294);
            this.panel4.Name = "panel4";
            this.panel4.Size = new Size(316, 195);
            this.panel4.TabIndex = 6;
            // 
            // labelpathpaie
            // 
            this.labelpathpaie.AutoSize = true;
            this.labelpathpaie.Location = new Point(108, 126);
            this.labelpathpaie.Name = "labelpathpaie";
            this.labelpathpaie.Size = new Size(0, 13);
            this.labelpathpaie.TabIndex = 8;
            // 
            // pathpaie
            // 
            this.pathpaie.Location = new Point(11, 120);
            this.pathpaie.Name = "pathpaie";
            this.pathpaie.Size = new Size(75, 23);
            this.pathpaie.TabIndex = 7;
            this.pathpaie.Text = "Parcourir";
            this.pathpaie.UseVisualStyleBackColor = true;
            this.pathpaie.Click += new EventHandler(this.pathpaie_Click);
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Location = new Point(12, 104);
            this.label5.Name = "label5";
            this.label5.Size = new Size(295, 13);
            this.label5.TabIndex = 6;
            this.label5.Text = "Selectionner le repertoire de la paie(Pour la remonté des logs)";
            // 
            // startimport
            // 
            this.startimport.Location = new Point(180, 156);
            this.startimport.Name = "startimport";
            this.startimport.Size = new Size(111, 24);
            this.startimport.TabIndex = 5;
            this.startimport.Text = "Lancer import ";
            this.startimport.UseVisualStyleBackColor = true;
            this.startimport.Click += new EventHandler(this.startimport_Click);
            // 
            // savepath
            // 
            this.savepath.ForeColor = SystemColors.ControlText;
            this.savepath.Location = new Point(14, 156);
            this.savepath.Name = "savepath";
            this.savepath.Size = new Size(110, 24);
            this.savepath.TabIndex = 4;
            this.savepath.Text = "Sauvegarder";
            this.savepath.UseVisualStyleBackColor = true;
            this.savepath.Click += new EventHandler(this.savepath_Click);
            // 
            // pathconnectimport
            // 
            this.pathconnectimport.AutoSize = true;
            this.pathconnectimport.Location = new Point(108, 82);
            this.pathconnectimport.Name = "pathconnectimport";
            this.pathconnectimport.Size = new Size(0, 13);
            this.pathconnectimport.TabIndex = 3;
            // 
            // parcourir
            // 
            this.parcourir.Location = new Point(11, 74);
            this.parcourir.Name = "parcourir";
            this.parcourir.Size = new Size(75, 23);
            this.parcourir.TabIndex = 2;
            this.parcourir.Text = "Parcourir";
            this.parcourir.UseVisualStyleBackColor = true;
            this.parcourir.Click += new EventHandler(this.parcourir_Click);
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new Point(11, 32);
            this.label4.Name = "label4";
            this.label4.Size = new Size(303, 39);
            this.label4.TabIndex = 1;
            this.label4.Text = "Spécifier le repertoire du connectImport \r\n(Attention le nom des prh et des repertoires doit porter le meme \r\nnom que la base de donnée)";
            this.label4.Click += new EventHandler(this.label4_Click);
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new Point(108, 6);
            this.label3.Name = "label3";
            this.label3.Size = new Size(64, 13);
            this.label3.TabIndex = 0;
            this.label3.Text = "Import Sage";
            this.label3.Click += new EventHandler(this.label3_Click);
            // 
            // folderBrowserDialog1
            // 
            this.folderBrowserDialog1.HelpRequest += new EventHandler(this.folderBrowserDialog1_HelpRequest);
            // 
            // checkMAJ
            // 
            this.checkMAJ.Location = new Point(31, 13);
            this.checkMAJ.Name = "checkMAJ";
            this.checkMAJ.Size = new Size(356, 23);
            this.checkMAJ.TabIndex = 7;
            this.checkMAJ.Text = "Vérifier nouvelle version";
            this.checkMAJ.UseVisualStyleBackColor = true;
            this.checkMAJ.Click += new EventHandler(this.ButtonCheckMAJ);
            // 
            // versionlabel
            // 
            this.versionlabel.AutoSize = true;
            this.versionlabel.Location = new Point(457, 13);
            this.versionlabel.Name = "versionlabel";
            this.versionlabel.Size = new Size(84, 13);
            this.versionlabel.TabIndex = 8;
            this.versionlabel.Text = "Version : 0.0.0.0";
            // 
            // buttonservice
            // 
            this.buttonservice.Location = new Point(31, 44);
            this.buttonservice.Name = "buttonservice";
            this.buttonservice.Size = new Size(356, 23);
            this.buttonservice.TabIndex = 9;
            this.buttonservice.UseVisualStyleBackColor = true;
            this.buttonservice.Click += new EventHandler(this.buttonservice_Click);
            // 
            // fileSystemWatcher1
            // 
            this.fileSystemWatcher1.EnableRaisingEvents = true;
            this.fileSystemWatcher1.SynchronizingObject = this;
            // 
            // button1
            // 
            this.button1.Location = new Point(595, 9);
            this.button1.Name = "button1";
            this.button1.Size = new Size(115, 30);
            this.button1.TabIndex = 10;
            this.button1.Text = "Sauvegarder";
            this.button1.UseVisualStyleBackColor = true;
            // 
            // panel5
            // 
            this.panel5.Controls.Add(this.portproxy);
            this.panel5.Controls.Add(this.labelportproxy);
            this.panel5.Controls.Add(this.labelurlproxy);
            this.panel5.Controls.Add(this.httpproxy);
            this.panel5.Controls.Add(this.label6);
            this.panel5.Controls.Add(this.button1);
            this.panel5.Location = new Point(31, 495);
            this.panel5.Name = "panel5";
            this.panel5.Size = new Size(745, 52);
            this.panel5.TabIndex = 11;
            this.panel5.Visible = false;
            this.panel5.Paint += new PaintEventHandler(this.panel5_Paint);
            // 
            // portproxy
            // 
            this.portproxy.Location = new Point(444, 18);
            this.portproxy.Name = "portproxy";
            this.portproxy.Size = new Size(109, 20);
            this.portproxy.TabIndex = 15;
            // 
            // labelportproxy
            // 
            this.labelportproxy.AutoSize = true;
            this.labelportproxy.Location = new Point(406, 20);
            this.labelportproxy.Name = "labelportproxy";
            this.labelportproxy.Size = new Size(26, 13);
            this.labelportproxy.TabIndex = 14;
            this.labelportproxy.Text = "Port";
            // 
            // labelurlproxy
            // 
            this.labelurlproxy.AutoSize = true;
            this.labelurlproxy.Location = new Point(138, 21);
            this.labelurlproxy.Name = "labelurlproxy";
            this.labelurlproxy.Size = new Size(29, 13);
            this.labelurlproxy.TabIndex = 13;
            this.labelurlproxy.Text = "URL";
            // 
            // httpproxy
            // 
            this.httpproxy.Location = new Point(184, 18);
            this.httpproxy.Name = "httpproxy";
            this.httpproxy.Size = new Size(193, 20);
            this.httpproxy.TabIndex = 12;
            // 
            // label6
            // 
            this.label6.AutoSize = true;
            this.label6.Location = new Point(23, 18);
            this.label6.Name = "label6";
            this.label6.Size = new Size(97, 13);
            this.label6.TabIndex = 11;
            this.label6.Text = "Configuration proxy";
            // 
            // FormPrincipal
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(856, 599);
            this.Controls.Add(this.panel5);
            this.Controls.Add(this.buttonservice);
            this.Controls.Add(this.versionlabel);
            this.Controls.Add(this.checkMAJ);
            this.Controls.Add(this.panel4);
            this.Controls.Add(this.panel3);
            this.Controls.Add(this.progressBarSynchro);
            this.Controls.Add(this.SynchroManuel);
            this.Controls.Add(this.panel2);
            this.Controls.Add(this.panel1);
            this.Icon = ((Icon)(resources.GetObject("$this.Icon")));
            this.Name = "FormPrincipal";
            this.Text = "Interface PelvaRix";
            this.Load += new EventHandler(this.Form1_Load);
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            this.panel2.ResumeLayout(false);
            this.panel2.PerformLayout();
            this.panel3.ResumeLayout(false);
            this.panel3.PerformLayout();
            this.panel4.ResumeLayout(false);
            this.panel4.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.fileSystemWatcher1)).EndInit();
            this.panel5.ResumeLayout(false);
            this.panel5.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }

}
