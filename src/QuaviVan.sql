CREATE TABLE TypeUser (
    idTypeUser INTEGER PRIMARY KEY AUTOINCREMENT,
    vTypeUser TEXT NOT NULL
);

CREATE TABLE User (
    idUser INTEGER PRIMARY KEY AUTOINCREMENT,
    idTypeUser INTEGER NOT NULL,
    vUser TEXT NOT NULL,
    vPassword TEXT NOT NULL,
    iTried INTEGER NOT NULL,
    dtCreation TEXT,
    dtExpiration TEXT,
    iStatus INTEGER NOT NULL
);

CREATE TABLE Model (
    idModel INTEGER PRIMARY KEY AUTOINCREMENT,
    idUserCreation INTEGER NOT NULL,
    idUserLastUpdate INTEGER NOT NULL,
    vModel TEXT,
    vModelSAP TEXT,
    vGae TEXT,
    vImage TEXT,
    dtCreation TEXT,
    dtLastUpdate TEXT
);

CREATE TABLE TypeSlices (
    idTypeSlices INTEGER PRIMARY KEY AUTOINCREMENT,
    vTypeSlices TEXT NOT NULL
);

CREATE TABLE Slices (
    idSlices INTEGER PRIMARY KEY AUTOINCREMENT,
    idTypeSlices INTEGER NOT NULL,
    vSlices TEXT,
    vSerialNumber TEXT,
    vComent TEXT,
    vImage TEXT,
    dtCreation TEXT
);

CREATE TABLE RelationSlicesModel (
    idRelationSlicesModel INTEGER PRIMARY KEY AUTOINCREMENT,
    idModel INTEGER NOT NULL,
    idSlices INTEGER NOT NULL
);

CREATE TABLE Report (
    idReport INTEGER PRIMARY KEY AUTOINCREMENT,
    idModel INTEGER NOT NULL,
    idUser INTEGER NOT NULL,
    idUserLastUpdate INTEGER NOT NULL,
    vSerialNumber TEXT,
    dtCreation TEXT,
    dtLastUpdate TEXT,
    iStatus INTEGER NOT NULL
);

CREATE TABLE ReportImage (
    idReportImage INTEGER PRIMARY KEY AUTOINCREMENT,
    idReport INTEGER NOT NULL,
    idSlices INTEGER NOT NULL,
    vImage TEXT,
    vComent TEXT,
    iStatus INTEGER NOT NULL
);

-- Global.TYPE_USER_CLIENT = 1, Global.TYPE_USER_TI = 3
INSERT INTO TypeUser (idTypeUser, vTypeUser) VALUES (1, 'Cliente');
INSERT INTO TypeUser (idTypeUser, vTypeUser) VALUES (2, 'Administrador');
INSERT INTO TypeUser (idTypeUser, vTypeUser) VALUES (3, 'TI');

-- Global.TYPE_SLICES_SLICE = 1
INSERT INTO TypeSlices (idTypeSlices, vTypeSlices) VALUES (1, 'Pieza');

-- First TI account: admin / QuaviVan2026 (MD5), Global.STATUS_USER_OK = 1
INSERT INTO User (idTypeUser, vUser, vPassword, iTried, dtCreation, dtExpiration, iStatus)
VALUES (3, 'admin', 'd16c63a62e51bf20da8b2c9bfb7cb898', 0, '10/12/2026 00:00:00', '31/12/2099 23:59:59', 1);
