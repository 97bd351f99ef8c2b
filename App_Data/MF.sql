CREATE TABLE Users(UserId TEXT, GroupId TEXT, XPlazaGroupId TEXT, LoginThruOdin TEXT);
CREATE TABLE Exchanges(ExchangeCode INTEGER PRIMARY KEY, ExchangeName TEXT);
-- OutTypes, InTypes: the plans that may transfer out of and into the scheme.
CREATE TABLE Schemes(SchemeCode TEXT PRIMARY KEY, SchemeName TEXT, AMCCode TEXT, AMCName TEXT, ExchangeCode INTEGER, XPlazaGroupId TEXT, OutTypes TEXT, InTypes TEXT, NAV REAL);
CREATE TABLE STPRules(SchemeCode TEXT, Frequency TEXT, MinAmount REAL, MinInstallments INTEGER, StartDays TEXT);
CREATE TABLE Holdings(UserId TEXT, GroupId TEXT, ExchangeCode INTEGER, SchemeCode TEXT, FolioNo TEXT, Units REAL, UnitStatus TEXT, Active TEXT);
-- A STP order is a TO leg and the TI leg that its InTransactionSeqNo names. Status: P placed, R registered.
CREATE TABLE Orders(TransactionSeqNo INTEGER PRIMARY KEY, TransactionType TEXT, SubTransactionType TEXT, SchemeCode TEXT, AMCCode TEXT, ExchangeCode INTEGER, UserId TEXT, GroupId TEXT, FolioNo TEXT,
    Amount REAL, Frequency TEXT, EnrolmentPeriod INTEGER, RemainingDues INTEGER, StartingDate TEXT, Option TEXT, InTransactionSeqNo INTEGER, Status TEXT, LastUpdateTime TEXT);
INSERT INTO Users VALUES('C001', 'G1', 'XP1', 'N'), ('C002', 'G2', 'XP1', 'Y'), ('ADMIN', 'G1', 'XP1', 'N');
INSERT INTO Exchanges VALUES(1, 'BSE'), (2, 'NSE');
INSERT INTO Schemes VALUES('101', 'Alpha Liquid Fund', 'A1', 'Alpha AMC', 1, 'XP1', 'STP', '', 1000.5), ('102', 'Alpha Equity Fund', 'A1', 'Alpha AMC', 1, 'XP1', '', 'STP', 52.1),
    ('103', 'Alpha Bond Fund', 'A1', 'Alpha AMC', 1, 'XP1', '', 'STP', 12.75), ('104', 'Alpha Gold Fund', 'A1', 'Alpha AMC', 1, 'XP1', '', '', 20),
    ('201', 'Beta Equity Fund', 'B1', 'Beta AMC', 2, 'XP1', 'STP', 'STP', 33.3);
INSERT INTO STPRules VALUES('101', 'Monthly', 1000, 6, '1,10,20'), ('101', 'Weekly', 500, 12, 'Monday');
INSERT INTO Holdings VALUES('C001', 'G1', 1, '101', 'F1', 250.5, 'P', 'Y'), ('C001', 'G1', 1, '101', 'F2', 100, 'P', 'Y'), ('C001', 'G1', 1, '101', 'F9', 5, 'U', 'Y'),
    ('C002', 'G2', 1, '101', 'F3', 40, 'P', 'Y'), ('C001', 'G1', 2, '201', 'F4', 10, 'P', 'Y');
INSERT INTO Orders VALUES(1, 'TO', 'STP', '101', 'A1', 1, 'C001', 'G1', 'F2', 1500, 'Monthly', 8, 7, '10', 'G', 2, 'P', '2026-12-01 10:00:00'),
    (2, 'TI', 'STP', '102', 'A1', 1, 'C001', 'G1', 'F2', 1500, 'Monthly', 8, 7, '10', 'G', NULL, 'P', '2026-12-01 10:00:00'),
    (3, 'TO', 'STP', '101', 'A1', 1, 'C001', 'G1', 'F1', 600, 'Weekly', 20, 19, 'Monday', 'D', 4, 'R', '2026-11-01 09:00:00'),
    (4, 'TI', 'STP', '103', 'A1', 1, 'C001', 'G1', 'F1', 600, 'Weekly', 20, 19, 'Monday', 'D', NULL, 'R', '2026-11-01 09:00:00');
