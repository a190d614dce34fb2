-- Sample Sage payroll schema for the SQL Server stand-in: the tables and columns that the
-- program's queries read, nothing more. Each other script of this folder fills one base.
CREATE TABLE T_PSC (Rue1 TEXT, Rue2 TEXT, FormeJuridique TEXT, RaisonSocial TEXT, CodePostal TEXT, Commune TEXT, Telephone1 TEXT);
CREATE TABLE T_CATEGORIE (Code TEXT, Intitule TEXT);
CREATE TABLE T_NATUREDECONTRAT (Code TEXT, Intitule TEXT);
CREATE TABLE T_DEPARTEMENT (Code TEXT, Intitule TEXT);
CREATE TABLE T_FONCTIONENTREPRISE (Code TEXT, Intitule TEXT);
CREATE TABLE T_SERVICE (Code TEXT, Intitule TEXT);
CREATE TABLE T_EMPLOIINSEE (Code TEXT, Intitule TEXT);
CREATE TABLE T_ETA (CodeEtab TEXT, Intitule TEXT, Rue1 TEXT, Rue2 TEXT, CodePostal TEXT, Commune TEXT, Telephone1 TEXT, Activite TEXT);
CREATE TABLE T_GHRCAL_SOCIETE (PeriodeDebut TEXT, Periodefin TEXT);
CREATE TABLE T_SAL (SA_CompteurNumero INTEGER, MatriculeSalarie TEXT, Civilite INTEGER, Nom TEXT, NomJeuneFille TEXT, Prenom TEXT,
  EMail TEXT, AdresseMelProfessionnelle TEXT, Rue1 TEXT, Rue2 TEXT, CodePostal TEXT, Commune TEXT, Telephone TEXT, APrevenirPersonne01 TEXT,
  CodeEmploiINSEE TEXT, CodeFonctionEntreprise TEXT, InfoDateDeNaissance TEXT, BanqueActive INTEGER,
  ResteAPrendre REAL, AcquisEnCours REAL, ResteAPrendrePrecedent REAL);
CREATE TABLE T_HST_CONTRAT (NumSalarie INTEGER, CodeNatureDeContrat TEXT, DateDebutContrat TEXT, DateFinContrat TEXT, InfoEnCours INTEGER);
CREATE TABLE T_HST_AFFECTATION (NumSalarie INTEGER, Departement TEXT, Categorie TEXT, Service TEXT, EmploiOccupe TEXT, InfoEnCours INTEGER);
CREATE TABLE T_ENF (NumSalarie INTEGER);
CREATE TABLE T_INFOBANQUE (NumSalarie INTEGER, Numero INTEGER, CodeBanque TEXT, CFONB_CodeBanque TEXT, CFONB_CodeGuichet TEXT,
  CFONB_NumeroDeCompte TEXT, LibelleCompte TEXT);
CREATE TABLE T_HAFF (NumSalarie INTEGER, CodeEtab TEXT);
CREATE TABLE T_POPULATION (NumSalarie INTEGER, CodeEtab TEXT);
CREATE TABLE T_HST_SECU (NumSalarie INTEGER, NoSecu TEXT);
CREATE TABLE T_HST_FAMILLE (NumSalarie INTEGER, DateNaissance TEXT, SituationFamille INTEGER);
CREATE TABLE T_CST (CodeConstante TEXT, CodeOperande1 TEXT, TypeConstante TEXT);
CREATE TABLE T_HCUM (NumSalarie INTEGER, Entite TEXT, ValeurCumul REAL, DateHist TEXT);
CREATE TABLE T_RUB (CodeRubrique TEXT);
CREATE TABLE T_HBNS (NumSalarie INTEGER, CodeRubrique TEXT, ValeurNombre REAL, DateHist TEXT);
CREATE TABLE T_GHR (CodeNE TEXT, Intitule TEXT, IntituleCourt TEXT, NombreDefaut TEXT, MotifArret TEXT, ValorisationIntranet INTEGER,
  LibelleVisiblePlanning INTEGER);
