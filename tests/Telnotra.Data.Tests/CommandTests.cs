/*
 * Exercises Command objects built through CommandsHelper against the "Telnotra" connection string.
 * Before every test, the constructor resets PRUEBA_COMANDO to two rows, (1, 'uno') and (2, 'dos'),
 * and recreates two stored procedures; xUnit builds a new instance for each test. Each test sets
 * parameters through the command's indexer, runs the command with an entity, list, scalar,
 * parameter or commit getter, and checks the converted result. Crear, Doble and Contar build
 * commands and count rows through SqlHelper.
 */
using System.Data;
using System.Data.Common;
using Telnotra.Data.Commands;
using Telnotra.Data.Wrappers;
using Telnotra.Entities;
using Xunit;

namespace Telnotra.Data.Tests
{
    public class CommandTests
    {
        private const string Name = "Telnotra";

        public CommandTests()
        {
            // CREATE TABLE IF NOT EXISTS keeps the table across runs, so the DELETE that follows
            // is what brings it back to exactly the two known rows.
            SqlHelper.ExecuteNonQuery(Name, CommandType.Text,
                "CREATE TABLE IF NOT EXISTS PRUEBA_COMANDO (ID INT NOT NULL PRIMARY KEY, NOMBRE VARCHAR(50) NULL)");
            SqlHelper.ExecuteNonQuery(Name, CommandType.Text, "DELETE FROM PRUEBA_COMANDO");
            SqlHelper.ExecuteNonQuery(Name, CommandType.Text, "INSERT INTO PRUEBA_COMANDO VALUES (1, 'uno'), (2, 'dos')");
            // proc_Prueba_Doble doubles its INOUT argument in place, so the tests read the result
            // from the parameter, not from a result set.
            SqlHelper.ExecuteNonQuery(Name, CommandType.Text,
                "CREATE OR REPLACE PROCEDURE proc_Prueba_Doble(INOUT P_Valor BIGINT) SET P_Valor = P_Valor * 2");
            // proc_Prueba_Alta inserts a row with the given id and then hands back id + 1 in the
            // same parameter: a call with 5 leaves row 5 and a parameter value of 6.
            SqlHelper.ExecuteNonQuery(Name, CommandType.Text,
                "CREATE OR REPLACE PROCEDURE proc_Prueba_Alta(INOUT P_Id INT) BEGIN " +
                "INSERT INTO PRUEBA_COMANDO VALUES (P_Id, 'alta'); SET P_Id = P_Id + 1; END");
        }

        /// <summary>
        /// Every test command gets the same name, "Pruebas.Comando"; the type defaults to Text, so
        /// only procedure calls pass StoredProcedure.
        /// </summary>
        private static Command Crear(string sql, CommandType type = CommandType.Text)
        {
            return CommandsHelper.CreateCommand("Pruebas.Comando", sql, type);
        }

        /// <summary>
        /// Each call builds a fresh command with P_Valor = 21, so a getter that runs the procedure
        /// once should see 42.
        /// </summary>
        private static Command Doble()
        {
            Command command = Crear("proc_Prueba_Doble", CommandType.StoredProcedure);
            command["P_Valor"] = 21;
            return command;
        }

        /// <summary>
        /// The cast relies on COUNT(*) coming back as a boxed long, which
        /// ExecuteScalarReturnsTheFirstColumnOfTheFirstRow in SqlHelperTests also expects.
        /// </summary>
        private static long Contar(int id)
        {
            return (long)SqlHelper.ExecuteScalar(Name, CommandType.Text, "SELECT COUNT(*) FROM PRUEBA_COMANDO WHERE ID = " + id);
        }

        [Fact]
        public void ExecuteFillsAnEntityFromTheFirstRowAndAListFromEveryRow()
        {
            // The aliases VALOR and DESCRIPCION are the columns ValoresCampo.Extract reads, so the
            // name becomes the key and the id the value as text: "dos" maps to "2".
            Command command = Crear("SELECT NOMBRE AS VALOR, ID AS DESCRIPCION FROM PRUEBA_COMANDO WHERE ID >= @P_Id ORDER BY ID");
            command["P_Id"] = 1;
            Fila fila = new Fila();
            ValoresCampo valores = new ValoresCampo();

            // Execute with an IEntity returns true when a row was found; Fila takes column 0 of
            // the first row in ID order, which is "uno".
            Assert.True(command.Execute(Name, fila));
            using (ConnectionWrapper wrapper = new ConnectionWrapper(Name))
            {
                // With a ConnectionWrapper the command runs on that open connection, and a list
                // reads every row.
                command.Execute(wrapper, valores);
            }
            // No row has ID 9 or more, so the later Execute returns false, which shows the
            // parameter value is read each time the command runs.
            command["P_Id"] = 9;

            Assert.Equal("uno", fila.Nombre);
            Assert.Equal("2", valores["dos"]);
            Assert.False(command.Execute(Name, new Fila()));
        }

        [Fact]
        public void GetEntityAndGetCollectionCreateTheirTypes()
        {
            Command command = Crear("SELECT NOMBRE AS VALOR, ID AS DESCRIPCION FROM PRUEBA_COMANDO ORDER BY ID");

            // The casts succeed only if GetEntity and GetCollection create instances of the
            // requested types.
            Fila fila = (Fila)command.GetEntity(Name, typeof(Fila));
            ValoresCampo valores = (ValoresCampo)command.GetCollection(Name, typeof(ValoresCampo));

            Assert.Equal("uno", fila.Nombre);
            // The expected key order is the order in which the ORDER BY ID rows were added.
            Assert.Equal(new[] { "uno", "dos" }, valores.Keys);
        }

        [Fact]
        public void ScalarGettersConvertTheFirstValue()
        {
            // With ID = 2, ID * 10 + 0.5 gives the decimal 20.5: GetDecimal and GetValue see 20.5m
            // and GetString sees "20.5".
            Command command = Crear("SELECT ID * 10 + 0.5 FROM PRUEBA_COMANDO WHERE ID = @P_Id");
            command["P_Id"] = 2;

            Assert.Equal(20.5m, command.GetDecimal(Name));
            Assert.Equal("20.5", command.GetString(Name));
            Assert.Equal(20.5m, command.GetValue(Name));
            // 5000000000 is above the 32-bit unsigned maximum of 4294967295, which is why it goes
            // through GetUInt64.
            Assert.Equal(20u, Crear("SELECT 20").GetUInt(Name));
            Assert.Equal(5000000000ul, Crear("SELECT 5000000000").GetUInt64(Name));
            // A NULL result is expected to give string.Empty from GetString and 0 from GetUInt,
            // not an exception.
            Assert.Equal(string.Empty, Crear("SELECT NULL").GetString(Name));
            Assert.Equal(0u, Crear("SELECT NULL").GetUInt(Name));
        }

        [Fact]
        public void GetBooleanTellsWhetherRowsWereAffected()
        {
            Command command = Crear("UPDATE PRUEBA_COMANDO SET NOMBRE = 'otro' WHERE ID = @P_Id");
            command["P_Id"] = 1;

            // GetBoolean runs the UPDATE: it is true for ID 1, where one row changes, and false
            // for ID 9, where nothing matches.
            Assert.True(command.GetBoolean(Name));
            command["P_Id"] = 9;
            Assert.False(command.GetBoolean(Name));
        }

        [Fact]
        public void ParameterGettersReadWhatTheProcedureWroteIntoTheParameter()
        {
            // Each getter gets its own Doble command, so every call starts from 21; the overloads
            // that take a parameter name return that parameter after the procedure has run.
            Assert.Equal(42m, Doble().GetDecimal(Name, "P_Valor"));
            Assert.Equal("42", Doble().GetString(Name, "P_Valor"));
            Assert.Equal(42u, Doble().GetUInt(Name, "P_Valor"));
            Assert.Equal(42ul, Doble().GetUInt64(Name, "P_Valor"));

            Command command = Doble();
            using (DbConnection connection = SqlProviderFactory.CreateConnection())
            {
                // The same command runs twice on one connection owned by the caller; the first run
                // writes 42 back into P_Valor, so the second run doubles 42 to 84, returned as a
                // long to match BIGINT.
                Assert.Equal(42L, command.GetValue(Name, "P_Valor", connection));
                Assert.Equal(84L, command.GetValue(Name, "P_Valor", connection));
            }
        }

        [Fact]
        public void CommitHelpersLeaveTheRowForOtherConnections()
        {
            Command alta = Crear("proc_Prueba_Alta", CommandType.StoredProcedure);
            alta["P_Id"] = 5;
            Command insertar = Crear("INSERT INTO PRUEBA_COMANDO VALUES (@P_Id, 'siete')");
            insertar["P_Id"] = 7;

            // Starting from 5, the procedure inserts row 5 and returns 6 through P_Id, and the
            // commit variant then commits.
            Assert.Equal(6u, alta.GetUIntWithCommit(Name, "P_Id"));
            Assert.True(insertar.TryCommit(Name));

            // Contar goes through SqlHelper with the connection string name, not through the
            // commands' connection, so a count of 1 means the row was committed.
            Assert.Equal(1, Contar(5));
            Assert.Equal(1, Contar(7));
        }

        [Fact]
        public void GetQueryPutsTheValuesInTheirPositions()
        {
            // GetQuery fills the {0} and {1} placeholders from parameter values in the order they
            // were set: P_Id gives 3 and P_Nombre gives "tres".
            Command command = Crear("SELECT * FROM PRUEBA_COMANDO WHERE ID = {0} AND NOMBRE = '{1}'");
            command["P_Id"] = 3;
            command["P_Nombre"] = "tres";

            Assert.Equal("SELECT * FROM PRUEBA_COMANDO WHERE ID = 3 AND NOMBRE = 'tres'", command.GetQuery());
        }

        [Fact]
        public void AReplacedParameterIsTheOneThatRuns()
        {
            Command command = Crear("SELECT @P_A + @P_B * 10");
            command["P_A"] = 1;
            command["P_B"] = 2;

            // Adding a parameter under the existing name P_A replaces it: the result is 5 + 2 * 10
            // = 25, not 1 + 20 = 21, and GetValues still lists P_A first.
            command.AddParameter(SqlProviderFactory.CreateParameter("P_A", 5));

            Assert.Equal(25m, command.GetDecimal(Name));
            Assert.Equal(new object[] { 5, 2 }, command.GetValues());
        }
    }
}
