/*
 * Pulls company, reference, establishment, holiday, employee, absence-type and counter data out of
 * every SQL Server database listed in local XML settings files and pushes it as JSON to a REST API
 * configured in those files. It also fetches absence exports from that API into per-base text
 * files, and it updates the installed program from an XML version feed. synchroData is the main
 * path: it reads the settings files, opens a short-lived connection per query through
 * connexionserversql, builds one list of JObjects per data kind across all bases, then posts each
 * list in turn. Each stage that fails appends a message to a single error string, which is shown
 * at the end. The isForm flag gates every message box and progress bar update, so the same methods
 * can run unattended.
 */
using Ionic.Zip;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Reflection;
using System.Text;
using System.Text.Json;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows.Forms;
using System.Xml;

namespace PelvaRix
{
    /// <summary>
    /// The class holds no fields: each public method reads its own settings from the data files, so
    /// the methods can be called in any order and independently of each other.
    /// </summary>
    public class WithoutFOrm
    {
        /// <summary>
        /// Returns an open connection to the given database, or null when the server or login is
        /// blank or when opening fails. The password and database name may be empty; an empty
        /// catalog lets the server pick the login's default database. The caller owns the returned
        /// connection and must close it, and every caller must be ready for null.
        /// </summary>
        public SqlConnection connexionserversql(String SQLServer, String nameBase, String SQLLogin, String SQLPassword, bool isForm)
        {
            // This early return happens before any connection attempt, so no message box is shown
            // here even when isForm is true.
            if (string.IsNullOrWhiteSpace(SQLServer) || string.IsNullOrWhiteSpace(SQLLogin))
            {
                return null;
            }

            // With server "srv" and base "paie1" this produces "Data Source=srv;Initial
            // Catalog=paie1;User Id=...". Both timeout keywords are set to 5 seconds, so an
            // unreachable server fails after about five seconds instead of the default fifteen.
            SqlConnection connexionsql = new SqlConnection("Data Source=" + SQLServer + ";Initial Catalog=" + nameBase + ";User Id=" + SQLLogin + ";Password=" + SQLPassword + ";Connect Timeout=5;Connection Timeout=5");

            try
            {
                connexionsql.Open();
                return connexionsql;
            }
            catch (Exception)
            {
                // Disposing the failed connection releases its resources; the empty inner catch
                // makes sure the null return below is still reached if Dispose itself throws.
                try { connexionsql.Dispose(); } catch { }
                // In unattended mode the only sign of failure is the null return value, which the
                // caller turns into text in its error string.
                if (isForm)
                {
                    MessageBox.Show("Erreur de connexion SQL (délai dépassé ou paramètres invalides).");
                }
                return null;
            }
        }
        /// <summary>
        /// Reads the settings files, collects data from every listed base, then sends the lists to
        /// the API one after another and reports the combined outcome. When isForm is true,
        /// progressBarSynchro must not be null, because it is dereferenced here without a check.
        /// The bar moves through 5, 10, 40 and then 50 to 100 as each post succeeds; a failed post
        /// leaves it at the last value reached.
        /// </summary>
        public async Task synchroData(Boolean isForm, ProgressBar progressBarSynchro = null)
        {
            if (isForm)
            {
                progressBarSynchro.Value = 5;
            }
            // These stay empty strings when a settings file or one of its elements is missing, and
            // the later steps then run with those empty values.
            string namebasesql = "";
            string serversql = "";
            string loginsql = "";
            string passwordsql = "";
            string url_api = "";
            string api_key = "";

            // databdd.xml supplies only the server, login and password; the database name is taken
            // for each iteration from datalistbdd.xml below.
            string xmlbddpath = AppPaths.DataFile("databdd.xml");

            if (System.IO.File.Exists(xmlbddpath))
            {
                // IsStartElement moves to the next content node and tests its name, and ReadString
                // returns that element's text; if an element appears more than once, the last
                // value read wins.
                XmlReader xmlbddvalue = XmlReader.Create(xmlbddpath);
                while (xmlbddvalue.Read())
                {
                    if (xmlbddvalue.IsStartElement("serverbdd"))
                    {
                        serversql = xmlbddvalue.ReadString();
                    }
                    if (xmlbddvalue.IsStartElement("loginbdd"))
                    {
                        loginsql = xmlbddvalue.ReadString();
                    }
                    if (xmlbddvalue.IsStartElement("passwordbdd"))
                    {
                        passwordsql = xmlbddvalue.ReadString();

                    }
                }
                xmlbddvalue.Close();
            }


            // dataapi.xml gives the base URL that every relative API path below is resolved
            // against, and the key sent in the X-API-Key header.
            string xmlapipath = AppPaths.DataFile("dataapi.xml");

            if (System.IO.File.Exists(xmlapipath))
            {
                XmlReader xmlapivalue = XmlReader.Create(xmlapipath);
                while (xmlapivalue.Read())
                {
                    if (xmlapivalue.IsStartElement("urlapi"))
                    {
                        url_api = xmlapivalue.ReadString();
                    }
                    if (xmlapivalue.IsStartElement("keyapi"))
                    {
                        api_key = xmlapivalue.ReadString();
                    }

                }
                xmlapivalue.Close();
            }


            // Each base element adds one database name in file order. Duplicates are kept, so a
            // base listed twice is read twice and its rows appear twice in every list sent to the
            // API.
            string xmllistbddpath = AppPaths.DataFile("datalistbdd.xml");
            List<string> list_bdd_sql = new List<string>();


            if (System.IO.File.Exists(xmllistbddpath))
            {
                XmlReader xmlnamebddvalue = XmlReader.Create(xmllistbddpath);
                while (xmlnamebddvalue.Read())
                {
                    if (xmlnamebddvalue.IsStartElement("base"))
                    {
                        list_bdd_sql.Add(xmlnamebddvalue.ReadString());
                    }

                }
                xmlnamebddvalue.Close();
            }

            // pathpaie names the folder scanned for import*.log files at the very end; if it is
            // left empty, the log step is skipped entirely.
            string xmlpathimport = AppPaths.DataFile("dataimport.xml");
            string pathpaie = "";
            if (System.IO.File.Exists(xmlpathimport))
            {
                XmlReader xmlpathimportvalue = XmlReader.Create(xmlpathimport);
                while (xmlpathimportvalue.Read())
                {
                    if (xmlpathimportvalue.IsStartElement("pathpaie"))
                    {
                        pathpaie = xmlpathimportvalue.ReadString();

                    }
                }
                xmlpathimportvalue.Close();
            }

            if (isForm)
            {
                progressBarSynchro.Value = 5;
            }
            // These lists gather rows across all bases; every object carries a namebase property
            // so that the receiving API can tell which database each row came from.
            List<JObject> listesocietes = new List<JObject>();
            List<JObject> listegeneric = new List<JObject>();
            List<JObject> listeetab = new List<JObject>();
            List<JObject> listeholiday = new List<JObject>();
            List<JObject> listeuserdepot = new List<JObject>();
            List<JObject> listevaleurscompteur = new List<JObject>();
            List<JObject> listeevents = new List<JObject>();
            List<JObject> listecompteur = new List<JObject>();
            if (isForm)
            {
                progressBarSynchro.Value = 10;
            }
            // An empty or relative url_api makes the Uri constructor throw here, before any try
            // block, so the method ends without reading any database or showing the final message.
            HttpClient client = new HttpClient
            {
                BaseAddress = new Uri(url_api)
            };
            client.DefaultRequestHeaders.Accept.Clear();
            client.DefaultRequestHeaders.Add("X-API-Key", api_key);
            client.DefaultRequestHeaders.Add("Accept", "application/json");
            // Each failed stage appends its own text to sqlerror; an empty string at the end is
            // the only signal that every stage succeeded.
            string sqlerror = "";

            client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));

            try
            {
                // The counter definitions are fetched before the base loop because the loop uses
                // listecompteur to decide which counter queries to run. If the call or the JSON
                // parse fails, the list stays empty, no counter values are computed, and the rest
                // of the sync still runs.
                listecompteur = JArray.Parse(await GetCompteurApi(client)).ToObject<List<JObject>>();
            }
            catch (Exception)
            {
                sqlerror += "Echec Synchro liste compteur ";
            }

            // For each base, every query below opens its own connection through connexionserversql
            // and closes it after reading, so no connection is held across queries.
            foreach (var nbd in list_bdd_sql)
            {
                namebasesql = nbd;

                SqlConnection connexionsql = connexionserversql(serversql, namebasesql, loginsql, passwordsql, isForm);
                // If the first connection to a base fails, that whole base is skipped and its name
                // is added to the error text; the loop then moves on to the next base.
                if (connexionsql == null)
                {
                    sqlerror += "Echec connexion SQL base " + namebasesql + " ";
                    continue;
                }
                // ISNULL turns NULL columns into empty strings, because SqlDataReader.GetString
                // throws on a database NULL.
                string sqlpsc = "select ISNULL(Rue1,'') ,ISNULL(Rue2,'') ,ISNULL(FormeJuridique,''),ISNULL(RaisonSocial,''),ISNULL(CodePostal,'') ,ISNULL(Commune,'') ,ISNULL(Telephone1,'') from T_PSC";

                SqlDataReader sqlrpsc = new SqlCommand(sqlpsc, connexionsql).ExecuteReader();
                string rue1 = "";
                string rue2 = "";
                string formjuridique = "";
                string raisonsocial = "";
                string codepost = "";
                string commune = "";
                string telephone = "";
                // Each row of T_PSC becomes one company object, so a table with several rows
                // produces several company objects for the same base.
                while (sqlrpsc.Read())
                {
                    rue1 = sqlrpsc.GetString(0);
                    rue2 = sqlrpsc.GetString(1);
                    formjuridique = sqlrpsc.GetString(2);
                    raisonsocial = sqlrpsc.GetString(3);
                    codepost = sqlrpsc.GetString(4);
                    commune = sqlrpsc.GetString(5);
                    telephone = sqlrpsc.GetString(6);

                    // Assigning a member on a dynamic JObject creates a JSON property with that
                    // exact name. The member names written below are therefore the field names the
                    // API receives, and renaming one changes the payload.
                    dynamic jobjectsociete = new JObject();

                    jobjectsociete.namebase = namebasesql;
                    jobjectsociete.rue1 = rue1;
                    jobjectsociete.rue2 = rue2;
                    jobjectsociete.raisonsocial = raisonsocial;
                    jobjectsociete.formjur = formjuridique;
                    jobjectsociete.codepost = codepost;
                    jobjectsociete.commune = commune;
                    jobjectsociete.telephone = telephone;
                    listesocietes.Add(jobjectsociete);

                }
                connexionsql.Close();


                string codecategorie = "";
                string namecategorie = "";
                connexionsql = connexionserversql(serversql, namebasesql, loginsql, passwordsql, isForm);
                // TRIM strips spaces around the code before it is compared or sent. The Code
                // column has no ISNULL, so GetString relies on it never being NULL.
                SqlDataReader sqlrcat = new SqlCommand("select trim(Code),ISNULL(Intitule,'') from T_CATEGORIE", connexionsql).ExecuteReader();
                while (sqlrcat.Read())
                {
                    codecategorie = sqlrcat.GetString(0);
                    namecategorie = sqlrcat.GetString(1);

                    dynamic jobjectgeneric = new JObject();

                    jobjectgeneric.namebase = namebasesql;
                    jobjectgeneric.code = codecategorie;
                    jobjectgeneric.name = namecategorie;
                    // The type tag separates the six reference kinds that share listegeneric:
                    // categorie, contrat, departement, fonction, service and qualite.
                    jobjectgeneric.type = "categorie";
                    listegeneric.Add(jobjectgeneric);

                }
                connexionsql.Close();

                namecategorie = "";
                codecategorie = "";
                connexionsql = connexionserversql(serversql, namebasesql, loginsql, passwordsql, isForm);
                SqlDataReader sqlrctr = new SqlCommand("select trim(Code),ISNULL(Intitule,'') from T_NATUREDECONTRAT", connexionsql).ExecuteReader();
                while (sqlrctr.Read())
                {
                    codecategorie = sqlrctr.GetString(0);
                    namecategorie = sqlrctr.GetString(1);

                    dynamic jobjectgeneric = new JObject();

                    jobjectgeneric.namebase = namebasesql;
                    jobjectgeneric.code = codecategorie;
                    jobjectgeneric.name = namecategorie;
                    jobjectgeneric.type = "contrat";
                    listegeneric.Add(jobjectgeneric);

                }
                connexionsql.Close();


                namecategorie = "";
                codecategorie = "";
                connexionsql = connexionserversql(serversql, namebasesql, loginsql, passwordsql, isForm);
                SqlDataReader sqlrdep = new SqlCommand("select trim(Code),trim(ISNULL(Intitule,'')) from T_DEPARTEMENT", connexionsql).ExecuteReader();
                while (sqlrdep.Read())
                {
                    codecategorie = sqlrdep.GetString(0);
                    namecategorie = sqlrdep.GetString(1);

                    dynamic jobjectgeneric = new JObject();

                    jobjectgeneric.namebase = namebasesql;
                    jobjectgeneric.code = codecategorie;
                    jobjectgeneric.name = namecategorie;
                    jobjectgeneric.type = "departement";
                    listegeneric.Add(jobjectgeneric);

                }
                connexionsql.Close();

                namecategorie = "";
                codecategorie = "";
                connexionsql = connexionserversql(serversql, namebasesql, loginsql, passwordsql, isForm);
                // The UNION adds every distinct non-empty EmploiOccupe from the assignment history
                // as its own code and label, so job titles without an entry in
                // T_FONCTIONENTREPRISE are still sent. UNION also removes rows that are duplicated
                // across both parts.
                SqlDataReader sqlrfonction = new SqlCommand("select trim(Code),trim(ISNULL(Intitule,'')) from T_FONCTIONENTREPRISE UNION select distinct EmploiOccupe, EmploiOccupe  from T_HST_AFFECTATION where EmploiOccupe != ''", connexionsql).ExecuteReader();
                if (sqlrfonction.HasRows)
                {
                    while (sqlrfonction.Read())
                    {
                        codecategorie = sqlrfonction.GetString(0);
                        namecategorie = sqlrfonction.GetString(1);

                        // Rows with an empty code are dropped, which keeps entries without a
                        // usable key out of the reference list.
                        if (codecategorie != "" && namebasesql != "")
                        {

                            dynamic jobjectgeneric = new JObject();

                            jobjectgeneric.namebase = namebasesql;
                            jobjectgeneric.code = codecategorie;
                            jobjectgeneric.name = namecategorie;
                            jobjectgeneric.type = "fonction";
                            listegeneric.Add(jobjectgeneric);
                        }

                    }
                }
                connexionsql.Close();

                namecategorie = "";
                codecategorie = "";
                connexionsql = connexionserversql(serversql, namebasesql, loginsql, passwordsql, isForm);
                SqlDataReader sqlrserv = new SqlCommand("select trim(Code),ISNULL(Intitule,'') from T_SERVICE", connexionsql).ExecuteReader();
                while (sqlrserv.Read())
                {
                    codecategorie = sqlrserv.GetString(0);
                    namecategorie = sqlrserv.GetString(1);
                    if (codecategorie != "" && namebasesql != "")
                    {

                        dynamic jobjectgeneric = new JObject();

                        jobjectgeneric.namebase = namebasesql;
                        jobjectgeneric.code = codecategorie;
                        jobjectgeneric.name = namecategorie;
                        jobjectgeneric.type = "service";
                        listegeneric.Add(jobjectgeneric);
                    }
                }
                connexionsql.Close();

                namecategorie = "";
                codecategorie = "";
                connexionsql = connexionserversql(serversql, namebasesql, loginsql, passwordsql, isForm);
                // Rows from T_EMPLOIINSEE are tagged qualite; employee objects point to them
                // through codequalite, which is read from CodeEmploiINSEE.
                SqlDataReader sqlremp = new SqlCommand("select trim(Code),ISNULL(Intitule,'') from T_EMPLOIINSEE", connexionsql).ExecuteReader();
                while (sqlremp.Read())
                {
                    codecategorie = sqlremp.GetString(0);
                    namecategorie = sqlremp.GetString(1);
                    if (codecategorie != "" && namebasesql != "")
                    {

                        dynamic jobjectgeneric = new JObject();
                        jobjectgeneric.namebase = namebasesql;
                        jobjectgeneric.code = codecategorie;
                        jobjectgeneric.name = namecategorie;
                        jobjectgeneric.type = "qualite";
                        listegeneric.Add(jobjectgeneric);
                    }
                }
                connexionsql.Close();

                // These variables are shared by the sections below, so they are reset here to keep
                // values from the company query from reaching establishment or employee objects.
                namecategorie = "";
                codecategorie = "";
                string datedebut = "";
                string datefin = "";
                string idcompteur = "";
                string typecompteur = "";
                string constante_code = "";
                string constante_name = "";
                string email = "";
                rue1 = "";
                rue2 = "";
                codepost = "";
                commune = "";
                telephone = "";

                connexionsql = connexionserversql(serversql, namebasesql, loginsql, passwordsql, isForm);
                // CodeEtab, Intitule, CodePostal and Commune are read without ISNULL, so GetString
                // needs them to be non-NULL. The address columns are wrapped in ISNULL.
                SqlDataReader sqlretab = new SqlCommand("select CodeEtab,Intitule,ISNULL(Rue1,''),ISNULL(Rue2,''),CodePostal,Commune,ISNULL(Telephone1,''),ISNULL(Activite,'') from T_ETA", connexionsql).ExecuteReader();
                while (sqlretab.Read())
                {
                    codecategorie = sqlretab.GetString(0);
                    namecategorie = sqlretab.GetString(1);
                    rue1 = sqlretab.GetString(2);
                    rue2 = sqlretab.GetString(3);
                    codepost = sqlretab.GetString(4);
                    commune = sqlretab.GetString(5);
                    telephone = sqlretab.GetString(6);
                    string activite = sqlretab.GetString(7);

                    if (codecategorie != "" && namebasesql != "")
                    {

                        dynamic jobjectgeneric = new JObject();

                        jobjectgeneric.namebase = namebasesql;
                        jobjectgeneric.code = codecategorie;
                        jobjectgeneric.name = namecategorie;
                        jobjectgeneric.rue1 = rue1;
                        jobjectgeneric.rue2 = rue2;
                        jobjectgeneric.codepost = codepost;
                        jobjectgeneric.commune = commune;
                        jobjectgeneric.telephone = telephone;
                        jobjectgeneric.activite = activite;
                        listeetab.Add(jobjectgeneric);
                    }

                }
                connexionsql.Close();

                namecategorie = "";
                codecategorie = "";
                connexionsql = connexionserversql(serversql, namebasesql, loginsql, passwordsql, isForm);
                // CONVERT style 23 formats dates as yyyy-mm-dd text, which lets both columns be
                // read with GetString. Only periods whose start year is between 2022 and 2028
                // inclusive are sent.
                SqlDataReader sqlrholiday = new SqlCommand("select CAST(CONVERT(NVARCHAR, PeriodeDebut, 23) AS NVARCHAR),CAST(CONVERT(NVARCHAR, Periodefin, 23) AS NVARCHAR) from T_GHRCAL_SOCIETE where PeriodeDebut IS NOT NULL AND  DATEPART(YEAR,[PeriodeDebut]) IN (2022,2023,2024,2025,2026,2027,2028)", connexionsql).ExecuteReader();
                while (sqlrholiday.Read())
                {
                    datedebut = sqlrholiday.GetString(0);
                    datefin = sqlrholiday.GetString(1);

                    // Rows with an empty start date are skipped; each remaining row becomes one
                    // holiday period object for the current base.
                    if (datedebut != "" && namebasesql != "")
                    {

                        dynamic jobjectgeneric = new JObject();

                        jobjectgeneric.namebase = namebasesql;
                        jobjectgeneric.datedebut = datedebut;
                        jobjectgeneric.datefin = datefin;
                        listeholiday.Add(jobjectgeneric);
                    }

                }
                connexionsql.Close();

                // The query returns one row per employee whose current contract (InfoEnCours=1)
                // has no end date or ends today or later, and has a contract nature and a start
                // date. Its 31 columns are read by position at indexes 0 to 30 below, so adding or
                // moving a column shifts every index after it. The email falls back to the
                // professional address, and the bank column uses CodeBanque or else the CFONB
                // bank, branch and account codes joined together.
                string sqlsalarie = "select  ISNULL([dbo].[T_SAL].EMail,ISNULL([T_SAL].AdresseMelProfessionnelle,'')),CAST(MatriculeSalarie AS NVARCHAR),CAST(SA_CompteurNumero AS NVARCHAR)," +
                    "( select top 1 TRIM (ISNULL(Code,'')) from [dbo].[T_HST_CONTRAT]  left join [dbo].[T_NATUREDECONTRAT] ON CodeNatureDeContrat=Code  where NumSalarie=SA_CompteurNumero  order by DateFinContrat asc), " +
                    " ( select top 1 CAST(CONVERT(NVARCHAR, DateDebutContrat, 23) AS NVARCHAR) from [dbo].[T_HST_CONTRAT]   where NumSalarie=SA_CompteurNumero order by DateFinContrat asc), " +
                    " (select CAST(count(NumSalarie) AS NVARCHAR) from [dbo].[T_ENF] where NumSalarie=SA_CompteurNumero), " +
                    " ISNULL((select ISNULL(CAse when CodeBanque IS NULL then ISNULL(CFONB_CodeBanque,'')+''+ISNULL(CFONB_CodeGuichet,'')+''+ISNULL(CFONB_NumeroDeCompte,'') ELSE ISNULL(CodeBanque,'') END,'') " +
                    " from [dbo].[T_INFOBANQUE] where NumSalarie=SA_CompteurNumero  AND Numero=BanqueActive),'') ," +
                    " ISNULL((select top 1 LibelleCompte from [dbo].[T_INFOBANQUE] where NumSalarie=SA_CompteurNumero  AND Numero=BanqueActive),'') ," +
                    "ISNULL( (select Departement from T_HST_AFFECTATION where NumSalarie=SA_CompteurNumero AND InfoEnCours=1),'') , " +
                    " ISNULL((select Categorie from T_HST_AFFECTATION where NumSalarie=SA_CompteurNumero AND InfoEnCours=1) ,'')," +
                    "ISNULL( (select Service from T_HST_AFFECTATION where NumSalarie=SA_CompteurNumero AND InfoEnCours=1),'') ," +
                    "(select case when (select top 1 CodeEtab from [T_HAFF] where NumSalarie=SA_CompteurNumero)   IS NULL then (select  top 1 CodeEtab from T_POPULATION where NumSalarie=SA_CompteurNumero) else  (select top 1 CodeEtab from [T_HAFF] where NumSalarie=SA_CompteurNumero) end )," +
                    " (select top 1  NoSecu from [dbo].[T_HST_SECU] where NumSalarie=SA_CompteurNumero),  (select top 1 CAST(CONVERT(NVARCHAR, DateNaissance, 23) AS NVARCHAR) from  [dbo].[T_HST_FAMILLE]  where NumSalarie=SA_CompteurNumero order by DateNaissance desc),(select top 1 case ISNULL(CAST(SituationFamille AS NVARCHAR),'1') when  1 then 'Célibataire'  when 2  then 'Marié(e)' when 3  then 'Veuf(ve)' when 4  then  'Divorcé(e)' when 5  then 'Séparé(e)' when 6 then 'Concubin(e)' when 7 then 'Pacsé(e)' else 'Célibataire' end from [dbo].[T_HST_FAMILLE] where NumSalarie=SA_CompteurNumero), nom,ISNULL(NomJeuneFille,''),Prenom,ISNULL(rue1,''),ISNULL(rue2,''),ISNULL(CodePostal,''),ISNULL(Commune,''),CAST(case when Civilite = 0 then 'Monsieur'  when Civilite=1 then 'Madame' else 'Mademoiselle' end AS NVARCHAR),ISNULL(CodeEmploiINSEE,''),ISNULL(APrevenirPersonne01,''),ISNULL(Telephone,''),ISNULL(CAST(CodeFonctionEntreprise AS NVARCHAR(300)) ,(select EmploiOccupe from T_HST_AFFECTATION where  InfoEnCours=1 AND NumSalarie=SA_CompteurNumero)) ,CAST(ISNULL(InfoDateDeNaissance,'') AS NVARCHAR),case  when ResteAPrendre IS NULL then CAST(0-ISNULL((SELECT TOP 1 CAST(CAST(SUM(ISNULL(CAST(ValeurCumul AS int),0)) as float) AS NVARCHAR(200)) FROM T_HCUM inner JOIN T_CST ON T_CST.CodeOperande1 = T_HCUM.Entite  WHERE T_CST.TypeConstante = '6' AND T_HCUM.NumSalarie=T_SAL.SA_CompteurNumero   AND CodeConstante='COPRIANN' group by T_HCUM.NumSalarie ),0) AS nvarchar(10)) else  CAST(ResteAPrendre AS NVARCHAR) end,CAST(ISNULL(AcquisEnCours,0) AS NVARCHAR) ,CAST(ISNULL(ResteAPrendrePrecedent,0) AS NVARCHAR) " +
                    "from [dbo].[T_SAL] inner join [T_HST_CONTRAT] on NumSalarie=SA_CompteurNumero AND InfoEnCours=1 where ([T_HST_CONTRAT].DateFinContrat  IS NULL OR  [T_HST_CONTRAT].DateFinContrat>= getdate() ) AND CodeNatureDeContrat IS NOT NULL AND DateDebutContrat IS NOT NULL order by NumSalarie";


                connexionsql = connexionserversql(serversql, namebasesql, loginsql, passwordsql, isForm);
                SqlDataReader sqlreader = new SqlCommand(sqlsalarie, connexionsql).ExecuteReader();
                // When ResteAPrendre is NULL, the remaining-leave column becomes zero minus the
                // summed COPRIANN cumulative values; for example, a sum of 12 produces the text
                // -12. Otherwise ResteAPrendre is sent as stored.
                while (sqlreader.Read())
                {
                    email = sqlreader.GetString(0);
                    string matricule = sqlreader.GetString(1);
                    string numsalarie = sqlreader.GetString(2);
                    string naturecontrat = sqlreader.GetString(3);
                    string date_embauche = sqlreader.GetString(4);
                    string nb_enfant = sqlreader.GetString(5);
                    string iban = sqlreader.GetString(6);
                    string libellecomtpe = sqlreader.GetString(7);
                    string codedepartement = sqlreader.GetString(8);
                    string codecategorieuser = sqlreader.GetString(9);
                    string codeservice = sqlreader.GetString(10);
                    // Columns 11 to 14 and 26 come from subqueries without ISNULL, so an employee
                    // with no matching row yields DBNull there; these checks turn that into an
                    // empty string instead of letting GetString throw.
                    string codeetab = sqlreader.IsDBNull(11) ? "" : sqlreader.GetString(11);
                    string numsecu = sqlreader.IsDBNull(12) ? "" : sqlreader.GetString(12);
                    string date_naissance = sqlreader.IsDBNull(13) ? "" : sqlreader.GetString(13);
                    string situation_famille = sqlreader.IsDBNull(14) ? "" : sqlreader.GetString(14);
                    string nom = sqlreader.GetString(15);
                    string nomjeunefille = sqlreader.GetString(16);
                    string prenom = sqlreader.GetString(17);
                    rue1 = sqlreader.GetString(18);
                    rue2 = sqlreader.GetString(19);
                    codepost = sqlreader.GetString(20);
                    commune = sqlreader.GetString(21);
                    string civilite = sqlreader.GetString(22);
                    string codequalite = sqlreader.GetString(23);
                    string aprevenir = sqlreader.GetString(24);
                    telephone = sqlreader.GetString(25);
                    string codefonction = sqlreader.IsDBNull(26) ? "" : sqlreader.GetString(26);
                    string infodatenaissance = sqlreader.GetString(27);
                    string resteaprendre = sqlreader.GetString(28);
                    string aquisencour = sqlreader.GetString(29);
                    string acquisprecedent = sqlreader.GetString(30);

                    // numsalarie is the text form of SA_CompteurNumero; rows where it is empty are
                    // not sent.
                    if (numsalarie != "" && namebasesql != "")
                    {

                        // All values are sent as strings, including the count and leave figures.
                        // The property names, spelling included, are the keys the employee
                        // endpoint receives.
                        dynamic jobjectdepot = new JObject();
                        jobjectdepot.namebase = namebasesql;
                        jobjectdepot.email = email;
                        jobjectdepot.matricule = matricule;
                        jobjectdepot.numsalarie = numsalarie;
                        jobjectdepot.naturecontrat = naturecontrat;
                        jobjectdepot.date_embauche = date_embauche;
                        jobjectdepot.nb_enfant = nb_enfant;
                        jobjectdepot.iban = iban;
                        jobjectdepot.libellecomtpe = libellecomtpe;
                        jobjectdepot.codedepartement = codedepartement;
                        jobjectdepot.codecategorie = codecategorieuser;
                        jobjectdepot.codeservice = codeservice;
                        jobjectdepot.codeetab = codeetab;
                        jobjectdepot.numsecu = numsecu;
                        jobjectdepot.date_naissance = date_naissance;
                        jobjectdepot.situation_famille = situation_famille;
                        jobjectdepot.nom = nom;
                        jobjectdepot.nomjeunefille = nomjeunefille;
                        jobjectdepot.prenom = prenom;
                        jobjectdepot.rue1 = rue1;
                        jobjectdepot.rue2 = rue2;
                        jobjectdepot.codepost = codepost;
                        jobjectdepot.commune = commune;
                        jobjectdepot.civilite = civilite;
                        jobjectdepot.codequalite = codequalite;
                        jobjectdepot.aprevenir = aprevenir;
                        jobjectdepot.telephone = telephone;
                        jobjectdepot.codefonction = codefonction;
                        jobjectdepot.infodatenaissance = infodatenaissance;
                        jobjectdepot.resteaprendre = resteaprendre;
                        jobjectdepot.aquisencour = aquisencour;
                        jobjectdepot.acquisprecedent = acquisprecedent;
                        listeuserdepot.Add(jobjectdepot);
                    }

                }
                connexionsql.Close();

                namecategorie = "";
                codecategorie = "";
                constante_code = "";
                constante_name = "";
                connexionsql = connexionserversql(serversql, namebasesql, loginsql, passwordsql, isForm);
                // Only rubrics with ValorisationIntranet=1 that are not shown on the planning are
                // selected. The first column drops the first two characters of NombreDefaut's
                // text: for "XYABC" (length 5), SUBSTRING starts at 3 and takes 4 characters,
                // giving "ABC". A NULL NombreDefaut gives an empty string.
                SqlDataReader sqlrubrique = new SqlCommand("select ISNULL(SUBSTRING(cast(NombreDefaut as varchar(30)),3,LEN(cast(NombreDefaut as varchar(30)))-1),'') as [Const],[CodeNE],[Intitule],ISNULL([IntituleCourt],''),ISNULL([MotifArret],'') from [T_GHR] where [ValorisationIntranet]=1 AND ([LibelleVisiblePlanning]=0 OR [LibelleVisiblePlanning] IS NULL)  ", connexionsql).ExecuteReader();
                while (sqlrubrique.Read())
                {
                    codecategorie = sqlrubrique.GetString(1);
                    namecategorie = sqlrubrique.GetString(2);
                    constante_code = sqlrubrique.GetString(0);
                    constante_name = sqlrubrique.GetString(3);
                    string constante_motif = sqlrubrique.GetString(4);
                    if (codecategorie != "" && namebasesql != "")
                    {

                        dynamic jobjectgeneric = new JObject();

                        jobjectgeneric.namebase = namebasesql;
                        jobjectgeneric.code = codecategorie;
                        jobjectgeneric.name = namecategorie;
                        // soustype is sent as an empty string for every absence type; the
                        // remaining fields carry the short label, the derived constant and the
                        // stop reason.
                        jobjectgeneric.soustype = "";
                        jobjectgeneric.namecour = constante_name;
                        jobjectgeneric.constsage = constante_code;
                        jobjectgeneric.motif = constante_motif;
                        listeevents.Add(jobjectgeneric);
                    }

                }
                connexionsql.Close();

                // Every counter definition fetched from the API is evaluated against every base,
                // so each base adds its own values for the same counter ids.
                foreach (JObject comptconst in listecompteur)
                {
                    idcompteur = "";
                    typecompteur = "";
                    constante_name = "";

                    // Only the id, code and type properties are used; a definition without one of
                    // them keeps the empty value set just above.
                    foreach (var p in comptconst)
                    {
                        if (p.Key == "id")
                        {
                            idcompteur = p.Value.ToString();

                        }
                        if (p.Key == "code")
                        {
                            constante_name = p.Value.ToString();

                        }
                        if (p.Key == "type")
                        {
                            typecompteur = p.Value.ToString();

                        }
                    }

                    string sqlrequete = "";
                    // The type picks which query to run. A type other than the three handled here
                    // leaves sqlrequete empty, and that counter is skipped for this base.
                    if (typecompteur == "CONSTANTES")
                    {
                        // CONSTANTES sums the constant's cumulative values dated within the
                        // current calendar year, from January 1 to December 31, grouped per
                        // address pair. The result is one row per distinct employee address, using
                        // the professional address when it is not empty.
                        sqlrequete = "SELECT  CASE WHEN AdresseMelProfessionnelle <> '' THEN AdresseMelProfessionnelle   ELSE [dbo].[T_SAL].EMail END,CAST(CAST(SUM(ISNULL(ValeurCumul,0)) as float) AS NVARCHAR(200)) FROM T_HCUM inner JOIN T_CST ON T_CST.CodeOperande1 = T_HCUM.Entite  inner join t_sal on t_sal.SA_CompteurNumero=T_HCUM.NumSalarie WHERE T_CST.TypeConstante = '6'  AND DateHist<= CAST(CAST(DATEPART(YEAR,getdate()) AS NVArchar(20))+'-12-31'  AS datetime) AND   DateHist>= CAST(CAST(DATEPART(YEAR,getdate()) AS NVArchar(20))+'-01-01'  AS datetime)AND  (AdresseMelProfessionnelle<>'' OR EMail<>'') AND CodeConstante=@code group by AdresseMelProfessionnelle,EMail order by  AdresseMelProfessionnelle,EMail";

                    }
                    if (typecompteur == "RUBRIQUES")
                    {
                        // RUBRIQUES takes, for every employee with an address, the ValeurNombre of
                        // the most recent T_HBNS entry for the rubric, or 0 when there is none.
                        // This query is not limited by contract dates.
                        sqlrequete = "select CASE WHEN AdresseMelProfessionnelle <> '' THEN AdresseMelProfessionnelle ELSE [dbo].[T_SAL].EMail  END,CAST(ISNULL((SELECT top 1\tValeurNombre\tFROM T_HBNS\tINNER JOIN [T_RUB] ON T_RUB.CodeRubrique = T_HBNS.CodeRubrique\twhere T_RUB.CodeRubrique=@code AND T_HBNS.NumSalarie=SA_CompteurNumero order by T_HBNS.DateHist desc),0) AS NVARCHAR(200))  from t_sal    where   (AdresseMelProfessionnelle<>'' OR EMail<>'') ";
                    }
                    if (typecompteur == "CONSTANTES_LAST")
                    {
                        // CONSTANTES_LAST returns individual, unsummed cumulative values dated
                        // from one month before today up to the end of that month. A run on the
                        // 15th covers the 15th through the last day of the previous month, and an
                        // employee can appear once per matching history row.
                        sqlrequete = "SELECT  CASE WHEN AdresseMelProfessionnelle <> '' THEN AdresseMelProfessionnelle   ELSE [dbo].[T_SAL].EMail END,CAST(CAST(ISNULL(ValeurCumul,0) as float) AS NVARCHAR(200)) FROM T_HCUM inner JOIN T_CST ON T_CST.CodeOperande1 = T_HCUM.Entite  inner join t_sal on t_sal.SA_CompteurNumero=T_HCUM.NumSalarie WHERE T_CST.TypeConstante = '6'AND  DateHist>= DATEADD(month,-1,getdate()) AND DateHist<=EOMONTH (DATEADD(month,-1,getdate())) AND  (AdresseMelProfessionnelle<>'' OR EMail<>'') AND CodeConstante=@code  order by DateHist desc";

                    }
                    if (sqlrequete != "")
                    {
                        connexionsql = connexionserversql(serversql, namebasesql, loginsql, passwordsql, isForm);
                        SqlCommand commandCompteur = new SqlCommand(sqlrequete, connexionsql);
                        // The counter code is passed as a parameter rather than concatenated into
                        // the query text, so codes containing quotes cannot change the SQL.
                        commandCompteur.Parameters.AddWithValue("@code", constante_name);
                        SqlDataReader sqlCompteur = commandCompteur.ExecuteReader();

                        while (sqlCompteur.Read())
                        {
                            // Column 1 holds the value and column 0 holds the address. The
                            // idcomtpeur property ties each value back to the counter id taken
                            // from the API definition.
                            codecategorie = sqlCompteur.GetString(1);
                            email = sqlCompteur.GetString(0);

                            dynamic jobjectgeneric = new JObject();

                            jobjectgeneric.namebase = namebasesql;
                            jobjectgeneric.valeur = codecategorie;
                            jobjectgeneric.idcomtpeur = idcompteur;
                            jobjectgeneric.email = email;
                            listevaleurscompteur.Add(jobjectgeneric);

                        }
                        connexionsql.Close();
                    }

                }


            }

            // The bar reaches 40 only after every base has been read; the posts below then advance
            // it.
            if (isForm)
            {
                progressBarSynchro.Value = 40;
            }

            // Each post sits in its own try block, so a failed or rejected call is recorded and
            // the remaining posts still run. Status 200 is success, 401 is reported as a key
            // problem, 301 produces the update-your-version message, and any other status or an
            // exception produces the stage's generic failure text.
            try
            {
                string listsociete = Newtonsoft.Json.JsonConvert.SerializeObject(listesocietes);
                // The whole company list for all bases is sent in a single request body.
                var ret = await PostSocieteApi(client, listsociete);
                if (ret == 200)
                {
                    if (isForm)
                    {
                        progressBarSynchro.Value = 50;
                    }
                }
                else if (ret == 401)
                {
                    sqlerror += "Echec Synchro Societe key api";
                }
                else if (ret == 301)
                {
                    sqlerror += "Mettez à jour votre version";
                }
                else
                {

                    sqlerror += "Echec SYnchro Societe";
                }
            }
            catch (Exception)
            {
                sqlerror += "Echec Synchro SYnchro Societe";
            }


            try
            {

                string listgeneric = Newtonsoft.Json.JsonConvert.SerializeObject(listegeneric);

                var ret = await PostGenericRefApi(client, listgeneric);
                if (ret == 200)
                {
                    if (isForm)
                    {
                        progressBarSynchro.Value = 60;
                    }
                }
                else if (ret == 401)
                {
                    sqlerror += "Echec Synchro Generic reference key api";
                }
                else if (ret == 301)
                {
                    sqlerror += "Mettez à jour votre version";
                }
                else
                {

                    sqlerror += "Echec Synchro Generic reference";
                }

            }
            catch (Exception)
            {
                sqlerror += "Echec Synchro Generic reference";
            }

            try
            {

                string listetab = Newtonsoft.Json.JsonConvert.SerializeObject(listeetab);

                var ret2 = await PostEtabApi(client, listetab);
                if (ret2 == 200)
                {
                    if (isForm)
                    {
                        progressBarSynchro.Value = 70;
                    }

                }
                else if (ret2 == 401)
                {
                    sqlerror += "Echec Synchro etablissement key api";
                }
                else if (ret2 == 301)
                {
                    sqlerror += "Mettez à jour votre version";
                }
                else
                {
                    sqlerror += "Echec Synchro etablissement";
                }

            }
            catch (Exception)
            {
                sqlerror += "Echec Synchro etablissement";

            }

            try
            {
                // Holidays move the bar to 80 on success; the other outcomes add their text to the
                // error string just as the company stage does.
                var ret3 = await PostHolidayApi(client, Newtonsoft.Json.JsonConvert.SerializeObject(listeholiday));
                if (ret3 == 200)
                {
                    if (isForm) progressBarSynchro.Value = 80;
                }
                else if (ret3 == 401) sqlerror += "Echec Synchro holiday key api";
                else if (ret3 == 301) sqlerror += "Mettez à jour votre version";
                else sqlerror += "Echec Synchro holiday ";
            }
            catch (Exception)
            {
                sqlerror += "Echec Synchro holiday ";
            }

            try
            {
                string listeuser = Newtonsoft.Json.JsonConvert.SerializeObject(listeuserdepot);
                // The employee post carries every employee row from every base in one body, so its
                // size grows with the total headcount.
                var ret4 = await PostUserApi(client, listeuser);
                if (ret4 == 200)
                {
                    if (isForm)
                    {
                        progressBarSynchro.Value = 90;
                    }

                }
                else if (ret4 == 401)
                {
                    sqlerror += "Echec Synchro user key api";
                }
                else if (ret4 == 301)
                {
                    sqlerror += "Mettez à jour votre version";
                }
                else
                {
                    sqlerror += "Echec Synchro user ";
                }

            }
            catch (Exception)
            {
                sqlerror += "Echec Synchro user ";
            }

            try
            {
                string listeevent = Newtonsoft.Json.JsonConvert.SerializeObject(listeevents);

                // Only a successful absence-type post moves the bar to 100; the counter and log
                // steps that follow do not change it.
                var ret5 = await PostEvennementApi(client, listeevent);
                if (ret5 == 200)
                {
                    if (isForm)
                    {
                        progressBarSynchro.Value = 100;
                    }

                }
                else if (ret5 == 401)
                {
                    sqlerror += "Echec Synchro evennement key api";
                }
                else if (ret5 == 301)
                {
                    sqlerror += "Mettez à jour votre version";
                }
                else
                {
                    sqlerror += "Echec Synchro evennement ";
                }

            }
            catch (Exception)
            {
                sqlerror += "Echec Synchro evennement ";
            }

            try
            {
                // The counter post has no progress step; only statuses other than 200 add error
                // text.
                var ret6 = await PostCompteurApi(client, Newtonsoft.Json.JsonConvert.SerializeObject(listevaleurscompteur));
                if (ret6 == 401) sqlerror += "Echec Synchro compteur key api";
                else if (ret6 == 301) sqlerror += "Mettez à jour votre version";
                else if (ret6 != 200) sqlerror += "Echec Synchro compteur ";
            }
            catch (Exception)
            {
                sqlerror += "Echec Synchro compteur ";
            }

            if (pathpaie != "")
            {
                string fileName_find_import = "";

                // An invalid or missing pathpaie makes GetFiles throw here, outside any try, which
                // ends the method before the final message. After the default string sort, the
                // loop keeps the last name, so the file sent is the one that sorts highest among
                // the import*.log files.
                var files = Directory.GetFiles(pathpaie, "import*.log").OrderBy(x => x).ToArray();
                foreach (var i in files)
                {
                    fileName_find_import = i;
                }
                if (fileName_find_import != "")
                {
                    string path_u = fileName_find_import;
                    using (StreamReader reader = new StreamReader(path_u))
                    {
                        string lineu = null;
                        string oldlineu = "";
                        List<string> list_ligne_user = new List<string>();
                        // The first entry of the list sent to the API is the full path of the log
                        // file, followed by the selected lines.
                        list_ligne_user.Add(path_u);
                        // Without Multiline, ^ and $ anchor to the whole line read, so each
                        // pattern matches at most once; Count == 1 means the line matches.
                        Regex regnu = new Regex("^Ligne.*$", RegexOptions.Compiled | RegexOptions.IgnoreCase);
                        Regex regfu = new Regex("^.*fichier.*$", RegexOptions.Compiled | RegexOptions.IgnoreCase);
                        while ((lineu = reader.ReadLine()) != null)
                        {
                            // A line starting with Ligne is kept, preceded by the last non-Ligne
                            // line when that line contains fichier. For the lines "Erreur fichier
                            // A", "Ligne 3", "Ligne 4", the result is "Erreur fichier A", "Ligne
                            // 3", "Erreur fichier A", "Ligne 4", because oldlineu only changes on
                            // lines that do not start with Ligne.
                            if (regnu.Matches(lineu).Count == 1)
                            {
                                if (regfu.Matches(oldlineu).Count == 1)
                                {
                                    list_ligne_user.Add(oldlineu);
                                }
                                list_ligne_user.Add(lineu);
                            }
                            else
                            {
                                oldlineu = lineu;
                            }

                        }
                        try
                        {
                            // PutAsJsonAsync serializes its argument as JSON, and the argument
                            // here is already JSON text, so the body is that text wrapped as a
                            // quoted, escaped JSON string.
                            var ret7 = await PostErreurLog(client, Newtonsoft.Json.JsonConvert.SerializeObject(list_ligne_user));
                            if (ret7 == 401) sqlerror += "Echec Synchro log key api";
                            else if (ret7 == 301) sqlerror += "Mettez à jour votre version";
                            else if (ret7 != 200) sqlerror += "Echec Synchro log ";
                        }
                        catch (Exception)
                        {
                            sqlerror += "Echec Synchro log ";
                        }
                    }
                }
            }
            // One of the two final messages is shown in interactive mode: the accumulated errors,
            // or the success notice when nothing failed.
            if (isForm && sqlerror != "")
            {
                MessageBox.Show(sqlerror);
            }
            if (isForm && sqlerror == "")
            {
                MessageBox.Show("Synchro fini et réussi.");
            }
        }
        /// <summary>
        /// Each Post helper sends the JSON text as a UTF-8 body to a path relative to the client's
        /// BaseAddress and returns only the numeric status code. The response body is not read, and
        /// network exceptions propagate to the caller's try block.
        /// </summary>
        private static async Task<int> PostSocieteApi(HttpClient client, String listsociete)
        {

            StringContent myContent = new StringContent(listsociete, Encoding.UTF8, "application/json");

            var response = await client.PostAsync($"api/companies/sync", myContent).ConfigureAwait(false);
            return (int)response.StatusCode;
        }

        private static async Task<int> PostGenericRefApi(HttpClient client, String listgeneric)
        {

            StringContent myContent = new StringContent(listgeneric, Encoding.UTF8, "application/json");

            var response = await client.PostAsync($"api/generic/sync", myContent).ConfigureAwait(false);
            return (int)response.StatusCode;
        }

        private static async Task<int> PostEtabApi(HttpClient client, String listetab)
        {

            StringContent myContent = new StringContent(listetab, Encoding.UTF8, "application/json");

            var response = await client.PostAsync($"api/etab/sync", myContent).ConfigureAwait(false);
            return (int)response.StatusCode;
        }

        private static async Task<int> PostHolidayApi(HttpClient client, String listeholiday)
        {

            StringContent myContent = new StringContent(listeholiday, Encoding.UTF8, "application/json");

            var response = await client.PostAsync($"api/holiday/sync", myContent).ConfigureAwait(false);
            return (int)response.StatusCode;
        }

        private static async Task<int> PostUserApi(HttpClient client, String listeuser)
        {

            StringContent myContent = new StringContent(listeuser, Encoding.UTF8, "application/json");

            var response = await client.PostAsync($"api/employee/sync", myContent).ConfigureAwait(false);
            return (int)response.StatusCode;
        }

        private static async Task<int> PostEvennementApi(HttpClient client, String listeevent)
        {

            StringContent myContent = new StringContent(listeevent, Encoding.UTF8, "application/json");

            var response = await client.PostAsync($"api/typeabsence/sync", myContent).ConfigureAwait(false);
            return (int)response.StatusCode;
        }

        /// <summary>
        /// The body is returned whatever the status code, so an error page or other non-array body
        /// makes JArray.Parse throw in the caller, which then records a counter-list failure.
        /// </summary>
        private static async Task<string> GetCompteurApi(HttpClient client)
        {
            var response = await client
                .GetAsync($"compteurliste/")
                .ConfigureAwait(false);
            return response.Content.ReadAsStringAsync().Result;

        }

        /// <summary>
        /// This uses PUT rather than POST, and like the log upload it serializes the already-JSON
        /// string a second time, so the receiver gets one JSON string value.
        /// </summary>
        private static async Task<int> PostCompteurApi(HttpClient client, string listecompteur)
        {

            var response = await client.PutAsJsonAsync("compteursynchro/", listecompteur).ConfigureAwait(false);
            return (int)response.StatusCode;
        }
        private static async Task<int> PostErreurLog(HttpClient client, String listerreurlog)
        {

            var response = await client.PutAsJsonAsync("erreurlog/", listerreurlog).ConfigureAwait(false);
            return (int)response.StatusCode;
        }
        /// <summary>
        /// Returns the raw response body. GenerateExport expects a JSON object whose property names
        /// are folder names and whose values are arrays of arrays of values.
        /// </summary>
        private static async Task<String> PostExport(HttpClient client, String listbase)
        {

            StringContent myContent = new StringContent(listbase, Encoding.UTF8, "application/json");

            var response = await client.PostAsync($"api/exportabsencesage", myContent).ConfigureAwait(false);
            return response.Content.ReadAsStringAsync().Result;
        }

        /// <summary>
        /// Same request shape as PostExport, but on the sickness export path; its result is written
        /// to the _RR files.
        /// </summary>
        private static async Task<String> PostExportMaladie(HttpClient client, String listbase)
        {

            StringContent myContent = new StringContent(listbase, Encoding.UTF8, "application/json");

            var response = await client.PostAsync($"api/exportmaladiesage", myContent).ConfigureAwait(false);
            return response.Content.ReadAsStringAsync().Result;
        }

        #region WebRequetSYnchroniser
        /// <summary>
        /// Reads the API settings, the destination folder and the base list, asks the API for the
        /// absence and sickness exports of those bases, and appends each returned entry as a text
        /// line under a per-base folder. Any exception, including one from an empty or invalid API
        /// URL, is caught at the end and shown only in interactive mode.
        /// </summary>
        public async Task GenerateExport(bool isForm)
        {
            try
            {
                string namebase = "";
                string url_api = "";
                string api_key = "";
                string pathsend = "";



                string xmlbddpath = AppPaths.DataFile("databdd.xml");


                if (System.IO.File.Exists(xmlbddpath))
                {
                    XmlReader xmlbddvalue = XmlReader.Create(xmlbddpath);
                    while (xmlbddvalue.Read())
                    {
                        if (xmlbddvalue.IsStartElement("serverbdd"))
                        {
                            xmlbddvalue.ReadString();
                        }
                        if (xmlbddvalue.IsStartElement("loginbdd"))
                        {
                            xmlbddvalue.ReadString();
                        }
                        if (xmlbddvalue.IsStartElement("passwordbdd"))
                        {
                            xmlbddvalue.ReadString();
                        }
                    }
                    xmlbddvalue.Close();
                }

                string xmlapipath = AppPaths.DataFile("dataapi.xml");


                if (System.IO.File.Exists(xmlapipath))
                {
                    XmlReader xmlapivalue = XmlReader.Create(xmlapipath);
                    while (xmlapivalue.Read())
                    {
                        if (xmlapivalue.IsStartElement("urlapi"))
                        {
                            url_api = xmlapivalue.ReadString();
                        }
                        if (xmlapivalue.IsStartElement("keyapi"))
                        {
                            api_key = xmlapivalue.ReadString();
                        }

                    }
                    xmlapivalue.Close();
                }

                string xmlpathimport = AppPaths.DataFile("dataimport.xml");
                if (System.IO.File.Exists(xmlpathimport))
                {
                    XmlReader xmlpathimportvalue = XmlReader.Create(xmlpathimport);
                    while (xmlpathimportvalue.Read())
                    {
                        // pathimport is the root folder the export files are written under;
                        // without it, nothing is requested from the API.
                        if (xmlpathimportvalue.IsStartElement("pathimport"))
                        {
                            pathsend = xmlpathimportvalue.ReadString();

                        }
                        if (xmlpathimportvalue.IsStartElement("pathpaie"))
                        {
                            xmlpathimportvalue.ReadString();
                        }
                    }
                    xmlpathimportvalue.Close();
                }

                string xmllistbddpath = AppPaths.DataFile("datalistbdd.xml");
                List<string> list_bdd_sql = new List<string>();


                if (System.IO.File.Exists(xmllistbddpath))
                {
                    XmlReader xmlnamebddvalue = XmlReader.Create(xmllistbddpath);
                    while (xmlnamebddvalue.Read())
                    {
                        if (xmlnamebddvalue.IsStartElement("base"))
                        {
                            list_bdd_sql.Add(xmlnamebddvalue.ReadString());
                        }

                    }
                    xmlnamebddvalue.Close();
                }

                if (pathsend == "")
                {
                    if (isForm)
                    {

                        MessageBox.Show("Veuillez selectionner un repertoire et le sauvegarder.");
                    }
                    return;
                }

                // The request body is an array with one {namebase} object for each listed base, in
                // file order and including duplicates.
                List<JObject> listebases = new List<JObject>();
                foreach (var nbd in list_bdd_sql)
                {
                    namebase = nbd;
                    dynamic jobjectbase = new JObject();

                    jobjectbase.namebase = namebase;
                    listebases.Add(jobjectbase);

                }


                HttpClient client = new HttpClient
                {
                    BaseAddress = new Uri(url_api)
                };
                client.DefaultRequestHeaders.Accept.Clear();
                client.DefaultRequestHeaders.Add("X-API-Key", api_key);
                client.DefaultRequestHeaders.Add("Accept", "application/json");
                // This client also sends the running product version in a version header, which
                // the synchroData client does not do.
                client.DefaultRequestHeaders.Add("version", Application.ProductVersion);
                string sqlerror = "";


                client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));

                string listbase = Newtonsoft.Json.JsonConvert.SerializeObject(listebases);

                try
                {
                    var json = await PostExport(client, listbase);
                    // An empty body counts as "nothing to import" and adds a message; a non-empty
                    // body that is not a JSON object throws and goes to the catch below.
                    if (json != "")
                    {
                        JsonElement root = JsonDocument.Parse(json).RootElement;
                        JsonElement.ObjectEnumerator node = root.EnumerateObject();
                        while (node.MoveNext())
                        {
                            JsonProperty obj = node.Current;
                            string nodeName = obj.Name;
                            JsonElement nodeValue = obj.Value;
                            // With pathsend "C:\exp" and property "paie1", absPath is
                            // "C:\exp\paie1\"; since the path ends with a backslash,
                            // FileInfo.Directory is that folder itself, so the check and
                            // CreateDirectory target the per-base folder.
                            String absPath = pathsend + "\\" + nodeName + @"\";
                            FileInfo fileInfo = new FileInfo(absPath);
                            if (!fileInfo.Directory.Exists)
                            {
                                Directory.CreateDirectory(fileInfo.DirectoryName);
                            }
                            // The writer appends, so each run adds lines to an existing file. The
                            // UTF-8 preamble is only written when the file is new or empty.
                            StreamWriter writer = new StreamWriter(System.IO.Path.Combine(absPath, nodeName + "_EV.txt"), true, new UTF8Encoding(true));
                            foreach (JsonElement o1 in nodeValue.EnumerateArray())
                            {
                                // Each element's JSON text loses its outer brackets, is split on
                                // commas, and has quotes and backslashes removed before the pieces
                                // are joined with no separator. For example, ["001","ABS","3"]
                                // becomes 001ABS3. A comma inside a value is removed the same way.
                                var datatrue = o1.ToString().TrimStart(new char[] { '[' }).TrimEnd(new char[] { ']' }).Split(new char[] { ',' });
                                String data = "";

                                for (int j = 0; j < datatrue.Count(); j++)
                                {
                                    String data_split = datatrue[j];
                                    data_split = data_split.Replace("\"", "");
                                    data_split = data_split.Replace("\\", "");
                                    data += data_split;
                                }
                                writer.WriteLine(data);
                            }
                            // The writer is closed after each property, so every base's file is
                            // flushed before the next property is processed.
                            writer.Close();
                        }
                    }
                    else
                    {
                        sqlerror += "Pas d'absence à importer";
                    }

                }
                catch (Exception e)
                {
                    if (isForm)
                    {

                        MessageBox.Show(e.ToString());
                    }
                }

                try
                {
                    var json = await PostExportMaladie(client, listbase);
                    if (json != "")
                    {
                        JsonElement root = JsonDocument.Parse(json).RootElement;
                        JsonElement.ObjectEnumerator node = root.EnumerateObject();
                        while (node.MoveNext())
                        {
                            JsonProperty obj = node.Current;
                            string nodeName = obj.Name;
                            JsonElement nodeValue = obj.Value;
                            String absPath = pathsend + "\\" + nodeName + @"\";
                            FileInfo fileInfo = new FileInfo(absPath);
                            if (!fileInfo.Directory.Exists)
                            {
                                Directory.CreateDirectory(fileInfo.DirectoryName);
                            }
                            // The sickness export follows the same layout, but writes to
                            // <base>_RR.txt in the same per-base folders.
                            StreamWriter writer = new StreamWriter(System.IO.Path.Combine(absPath, nodeName + "_RR.txt"), true, new UTF8Encoding(true));
                            foreach (JsonElement o1 in nodeValue.EnumerateArray())
                            {
                                var datatrue = o1.ToString().TrimStart(new char[] { '[' }).TrimEnd(new char[] { ']' }).Split(new char[] { ',' });
                                String data = "";

                                for (int j = 0; j < datatrue.Count(); j++)
                                {
                                    String data_split = datatrue[j];
                                    data_split = data_split.Replace("\"", "");
                                    data_split = data_split.Replace("\\", "");
                                    data += data_split;
                                }
                                writer.WriteLine(data);
                            }
                            writer.Close();
                        }
                    }
                    else
                    {
                        // An empty sickness response adds the same no-absence text, so the final
                        // message can contain that text twice.
                        sqlerror += "Pas d'absence à importer";
                    }

                }
                catch (Exception e2)
                {
                    if (isForm)
                    {

                        MessageBox.Show(e2.ToString());
                    }
                }

                if (isForm && sqlerror != "")
                {
                    MessageBox.Show(sqlerror);
                }

            }
            catch (Exception e2d)
            {
                if (isForm)
                {

                    MessageBox.Show(e2d.ToString());
                }
            }
        }
        #endregion
        /// <summary>
        /// Declared async void, so callers cannot await it or observe its exceptions. It contains
        /// no await, which means it runs to completion on the caller's thread, including the
        /// download and the wait for the installer to exit.
        /// </summary>
        public async void AutoMAJ(bool isForm)
        {
            try
            {
                string version = "";
                string BaseUri = "";
                string element = "";
                string versionform = System.Windows.Forms.Application.ProductVersion;
                // The feed location comes from the UpdateUrl setting. Prohibiting DTD processing
                // makes a document that contains a DTD throw instead of being expanded.
                XmlTextReader reader = new XmlTextReader(Properties.Settings.Default.UpdateUrl);
                reader.DtdProcessing = DtdProcessing.Prohibit;
                while (reader.Read())
                {
                    // The last element name seen decides where the next text node goes; only
                    // Version and BaseUri text is kept, and if either appears more than once the
                    // last one wins.
                    switch (reader.NodeType)
                    {
                        case XmlNodeType.Element:
                            element = reader.Name;
                            break;
                        case XmlNodeType.Text:
                            if (element == "Version")
                            {
                                version = reader.Value;
                            }
                            if (element == "BaseUri")
                            {
                                BaseUri = reader.Value;
                            }
                            break;
                    }
                }
                reader.Close();
                // The comparison is exact string equality, so any difference, including a feed
                // version lower than the running one, leads to a download and install.
                if (versionform == version)
                {
                    if (isForm)
                    {
                        MessageBox.Show("Votre logiciel est déja  à jour.");
                    }
                }
                else
                {


                    // msiname is relative to the work folder; the full installer path is built
                    // later from the executable's own directory.
                    string workdir = "work";
                    string curdir = Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location);
                    string msiname = Path.Combine(workdir, "Installation InterfacePelvaRix.msi");

                    // The work folder is cleared first because extraction below uses
                    // ExtractExistingFileAction.Throw and would fail on files left from an earlier
                    // run. Only an IOException is handled here; other errors reach the outer
                    // catch.
                    if (System.IO.Directory.Exists(curdir + "\\work"))
                    {
                        try
                        {
                            System.IO.Directory.Delete(curdir + "\\work", true);

                        }
                        catch (System.IO.IOException ie)
                        {
                            if (isForm)
                            {

                                MessageBox.Show("Problème de suppression de répertoire : " + ie.Message);
                            }
                        }
                    }

                    // Create directory   
                    System.IO.Directory.CreateDirectory(curdir + "\\work");
                    string path = curdir + "\\work\\interfacetimerh.zip";
                    using (WebClient client = new WebClient())
                    {
                        // DownloadFile blocks until the archive is saved to path. A network error
                        // throws into the outer catch, which shows the generic update message.
                        client.DownloadFile(BaseUri, path);
                    }
                    if (File.Exists(path))
                    {
                        if (Regex.IsMatch(path, @"\.zip"))
                        {
                            try
                            {
                                using (ZipFile zip = ZipFile.Read(path))
                                {
                                    // Extraction goes into the same work folder, so the archive
                                    // must contain the installer under the name held in msiname.
                                    // Once extracted, the zip file is deleted.
                                    zip.ExtractAll(curdir + "\\work", ExtractExistingFileAction.Throw);
                                }
                                File.Delete(path);
                            }
                            catch (Exception)
                            {
                                if (isForm)
                                {
                                    MessageBox.Show("Erreur durant le dezippage.");
                                }
                                return;
                            }
                        }

                    }
                    else
                    {
                        if (isForm)
                        {
                            MessageBox.Show("Problème lors du téléchargement du fichier, vérifier l'accibilité  a internet.");
                        }
                        return;
                    }

                    Process processinstall = new Process();
                    ProcessStartInfo startInfoinstall = new ProcessStartInfo();
                    // In unattended mode, /quiet is passed so the installer runs without its
                    // interface; in interactive mode it runs with its normal dialogs.
                    if (!isForm)
                    {
                        startInfoinstall.Arguments = "/quiet ";
                    }

                    startInfoinstall.FileName = curdir + '\\' + msiname;
                    processinstall.StartInfo = startInfoinstall;

                    processinstall.Start();
                    // WaitForExit blocks until the installer process ends, so the method does not
                    // return while an installation is in progress.
                    processinstall.WaitForExit();
                }

            }
            catch
            {
                if (isForm)
                {
                    MessageBox.Show("Un soucis durant la mise à jour, contactez votre revendeur.");
                }
            }
        }
    }
}
