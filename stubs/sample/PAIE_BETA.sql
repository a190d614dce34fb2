-- Sample base PAIE_BETA: two current employees, the second just hired (no site, social security,
-- family or assignment record yet).
INSERT INTO T_PSC VALUES ('40 avenue Foch', NULL, 'SARL', 'Beta Services', '75016', 'Paris', NULL);
INSERT INTO T_CATEGORIE VALUES ('EMP', 'Employé');
INSERT INTO T_NATUREDECONTRAT VALUES ('CDI', 'Contrat à durée indéterminée');
INSERT INTO T_DEPARTEMENT VALUES ('COM', 'Commercial');
INSERT INTO T_FONCTIONENTREPRISE VALUES ('VEND', 'Vendeur');
INSERT INTO T_SERVICE VALUES ('VENTE', 'Ventes');
INSERT INTO T_EMPLOIINSEE VALUES ('554A', 'Vendeurs');
INSERT INTO T_ETA VALUES ('PAR', 'Beta Paris', '40 avenue Foch', '', '75016', 'Paris', '', 'Services');
INSERT INTO T_GHRCAL_SOCIETE VALUES ('2026-08-03', '2026-08-21');
INSERT INTO T_SAL VALUES (1, 'B001', 1, 'BERNARD', NULL, 'Sophie', 'sophie.bernard@beta.example', '', '5 rue Lepic', '', '75018', 'Paris',
  '0600000003', '', '554A', 'VEND', '1988-07-30', 1, 20, 2.08, 3),
  (2, 'B002', 0, 'GARNIER', NULL, 'Luc', NULL, '', '', '', '', '', '', '', '', NULL, '', 0, 0, 0, 0);
INSERT INTO T_HST_CONTRAT VALUES (1, 'CDI', '2021-02-01', NULL, 1), (2, 'CDI', '2026-12-01', NULL, 1);
INSERT INTO T_HST_AFFECTATION VALUES (1, 'COM', 'EMP', 'VENTE', 'Vendeuse', 1);
INSERT INTO T_INFOBANQUE VALUES (1, 1, 'FR7610278060610001020480101', NULL, NULL, NULL, 'Compte courant');
INSERT INTO T_HAFF VALUES (1, 'PAR');
INSERT INTO T_HST_SECU VALUES (1, '288077511800145');
INSERT INTO T_HST_FAMILLE VALUES (1, '1988-07-30', 7);
INSERT INTO T_GHR VALUES ('CP', 'Congés payés', 'CP', '@@CPPRIS', '', 1, 0);
