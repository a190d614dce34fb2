-- Sample base PAIE_ALPHA: two current employees, one who has left.
INSERT INTO T_PSC VALUES ('12 rue des Lilas', 'Bâtiment B', 'SAS', 'Alpha Industrie', '69001', 'Lyon', '0472000000');
INSERT INTO T_CATEGORIE VALUES ('CAD ', 'Cadre'), ('EMP', 'Employé');
INSERT INTO T_NATUREDECONTRAT VALUES ('CDI', 'Contrat à durée indéterminée'), ('CDD', 'Contrat à durée déterminée');
INSERT INTO T_DEPARTEMENT VALUES ('ADM', 'Administration'), ('PROD', 'Production');
INSERT INTO T_FONCTIONENTREPRISE VALUES ('COMPTA', 'Comptable');
INSERT INTO T_SERVICE VALUES ('PAIE', 'Service paie');
INSERT INTO T_EMPLOIINSEE VALUES ('543A', 'Employés administratifs');
INSERT INTO T_ETA VALUES ('LYO', 'Alpha Lyon', '12 rue des Lilas', NULL, '69001', 'Lyon', '0472000000', 'Industrie');
INSERT INTO T_GHRCAL_SOCIETE VALUES ('2025-12-24', '2026-01-02'), ('2026-07-14', '2026-07-14'), ('2019-05-01', '2019-05-01');
INSERT INTO T_SAL VALUES
  (1, '0001', 0, 'MARTIN', NULL, 'Paul', 'paul.martin@alpha.example', '', '3 rue Neuve', '', '69002', 'Lyon', '0600000001', 'Marie Martin',
   '543A', 'COMPTA', '1985-04-12', 1, 12.5, 2.08, 5),
  (2, '0002', 1, 'DURAND', 'LEROY', 'Julie', NULL, 'julie.durand@alpha.example', '8 place Bellecour', NULL, '69002', 'Lyon', '0600000002', '',
   '543A', NULL, '1990-11-03', 1, NULL, 1.5, 0),
  (3, '0003', 0, 'PETIT', NULL, 'Marc', 'marc.petit@alpha.example', '', '1 quai Perrache', '', '69002', 'Lyon', '', '',
   '543A', 'COMPTA', '1970-01-20', 1, 0, 0, 0);
INSERT INTO T_HST_CONTRAT VALUES (1, 'CDI', '2018-09-01', NULL, 1), (2, 'CDD', '2024-01-15', NULL, 1), (3, 'CDI', '2010-01-01', '2021-06-30', 1);
INSERT INTO T_HST_AFFECTATION VALUES (1, 'ADM', 'CAD', 'PAIE', 'Comptable', 1), (2, 'PROD', 'EMP', 'PAIE', 'Opératrice', 1);
INSERT INTO T_ENF VALUES (1), (1);
INSERT INTO T_INFOBANQUE VALUES (1, 1, 'FR7630001007941234567890185', NULL, NULL, NULL, 'Compte courant'),
  (2, 1, NULL, '30002', '00550', '0000157841Z', 'Compte joint');
INSERT INTO T_HAFF VALUES (1, 'LYO');
INSERT INTO T_POPULATION VALUES (2, 'LYO');
INSERT INTO T_HST_SECU VALUES (1, '185046900100112'), (2, '290117500200223');
INSERT INTO T_HST_FAMILLE VALUES (1, '2012-06-01', 2), (2, '2019-02-20', 1);
INSERT INTO T_CST VALUES ('COPRIANN', 'CPPRIS', '6'), ('CPACQ', 'CPACQUIS', '6');
INSERT INTO T_HCUM VALUES (2, 'CPPRIS', 3, date('now', 'start of year', '+1 day')), (1, 'CPACQUIS', 2.5, date('now', 'start of year', '+1 day')),
  (1, 'CPACQUIS', 2.5, date('now', 'start of month', '-1 day'));
INSERT INTO T_RUB VALUES ('4000');
INSERT INTO T_HBNS VALUES (1, '4000', 7, '2026-10-31'), (2, '4000', 3, '2026-10-31');
INSERT INTO T_GHR VALUES ('CP', 'Congés payés', 'CP', '@@CPPRIS', NULL, 1, 0), ('MAL', 'Maladie', 'MAL', NULL, '01', 1, NULL),
  ('FORM', 'Formation', 'FOR', '', '', 0, 0);
