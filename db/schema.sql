-- The database that Telnotra.Data needs: the command catalog, its procedures, and the value lists.
-- Safe to run again.

CREATE TABLE IF NOT EXISTS ZD_COMMANDS (
    name VARCHAR(200) NOT NULL PRIMARY KEY,
    grp VARCHAR(100) NOT NULL,
    `sql` TEXT NOT NULL,
    version DECIMAL(10, 2) NOT NULL DEFAULT 1,
    type INT NOT NULL DEFAULT 1,
    cursors VARCHAR(200) NULL
);

CREATE OR REPLACE PROCEDURE proc_ZD_GetCommands()
    SELECT name, `sql`, version, type, cursors FROM ZD_COMMANDS;

CREATE OR REPLACE PROCEDURE proc_ZD_GetCommandsFromGroup(IN P_Group VARCHAR(100))
    SELECT name, `sql`, version, type, cursors FROM ZD_COMMANDS WHERE grp = P_Group;

CREATE TABLE IF NOT EXISTS LISTA_VALORES (
    CLAVE VARCHAR(100) NOT NULL,
    TCAMPO VARCHAR(100) NOT NULL,
    VALOR VARCHAR(100) NOT NULL,
    DESCRIPCION VARCHAR(255) NULL,
    PRIMARY KEY (CLAVE, TCAMPO, VALOR)
);

REPLACE INTO ZD_COMMANDS (name, grp, `sql`, version, type, cursors) VALUES
    ('ListaValores.ObtenerColeccion', 'ListaValores',
        'SELECT TCAMPO, VALOR, DESCRIPCION FROM LISTA_VALORES WHERE CLAVE = @P_Clave', 1, 1, NULL),
    ('ListaValores.ObtenerPorCampo', 'ListaValores',
        'SELECT VALOR, DESCRIPCION FROM LISTA_VALORES WHERE TCAMPO = @P_TCAMPO', 1, 1, NULL);
