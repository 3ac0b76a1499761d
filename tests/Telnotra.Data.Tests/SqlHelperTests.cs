/*
 * Tests SqlHelper's static methods against PRUEBA_HELPER, which the constructor resets to the rows
 * (1, 'uno') and (2, 'dos') before each test. Calls go through a connection string name, an open
 * DbConnection or a ConnectionWrapper. They cover non-query, scalar, plain and typed reader,
 * dataset fill and update, and XML results, along with the TelnotraDataException that a failing
 * statement throws.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Xml;
using Telnotra.Data.Commands;
using Telnotra.Data.Wrappers;
using Telnotra.Entities;
using Telnotra.Exceptions;
using Xunit;

namespace Telnotra.Data.Tests
{
    public class SqlHelperTests
    {
        private const string Name = "Telnotra";

        public SqlHelperTests()
        {
            SqlHelper.ExecuteNonQuery(Name, CommandType.Text,
                "CREATE TABLE IF NOT EXISTS PRUEBA_HELPER (ID INT NOT NULL PRIMARY KEY, NOMBRE VARCHAR(50) NULL)");
            SqlHelper.ExecuteNonQuery(Name, CommandType.Text, "DELETE FROM PRUEBA_HELPER");
            SqlHelper.ExecuteNonQuery(Name, CommandType.Text, "INSERT INTO PRUEBA_HELPER VALUES (1, 'uno'), (2, 'dos')");
        }

        /// <summary>
        /// Nombre hands back the raw scalar, so an id with no row gives null, which the dataset
        /// update test relies on for the deleted row.
        /// </summary>
        private static object Nombre(int id)
        {
            return SqlHelper.ExecuteScalar(Name, CommandType.Text, "SELECT NOMBRE FROM PRUEBA_HELPER WHERE ID = @P_Id", 0,
                SqlProviderFactory.CreateParameter("P_Id", id));
        }

        [Fact]
        public void ExecuteNonQueryWritesWithParameters()
        {
            // The return value is the affected row count, 1 for the one inserted row.
            int count = SqlHelper.ExecuteNonQuery(Name, CommandType.Text, "INSERT INTO PRUEBA_HELPER VALUES (@P_Id, @P_Nombre)", 0,
                SqlProviderFactory.CreateParameter("P_Id", 3), SqlProviderFactory.CreateParameter("P_Nombre", "tres"));

            Assert.Equal(1, count);
            Assert.Equal("tres", Nombre(3));
        }

        [Fact]
        public void ExecuteScalarReturnsTheFirstColumnOfTheFirstRow()
        {
            using (DbConnection connection = SqlProviderFactory.CreateConnection())
            {
                // On a caller's connection, COUNT(*) comes back boxed as a long, so it must be
                // compared with 2L, not 2.
                Assert.Equal(2L, SqlHelper.ExecuteScalar(connection, CommandType.Text, "SELECT COUNT(*) FROM PRUEBA_HELPER"));
            }
        }

        [Fact]
        public void ExecuteReaderReadsTheRows()
        {
            // The using block disposes the reader; Read returns false after the second row.
            using (DbDataReader reader = SqlHelper.ExecuteReader(Name, CommandType.Text, "SELECT NOMBRE FROM PRUEBA_HELPER ORDER BY ID"))
            {
                Assert.True(reader.Read());
                Assert.Equal("uno", reader.GetString(0));
                Assert.True(reader.Read());
                Assert.Equal("dos", reader.GetString(0));
                Assert.False(reader.Read());
            }
        }

        [Fact]
        public void TypedExecuteReaderBuildsAListFromEveryRowAndAnEntityFromTheFirst()
        {
            // These commands are built directly with new Command, not taken from the catalog.
            Command lista = new Command("Prueba.Lista",
                "SELECT 'TIPO' AS TCAMPO, CAST(ID AS CHAR) AS VALOR, NOMBRE AS DESCRIPCION FROM PRUEBA_HELPER ORDER BY ID");
            Command entidad = new Command("Prueba.Entidad", "SELECT NOMBRE FROM PRUEBA_HELPER WHERE ID >= @P_Id ORDER BY ID");
            entidad["P_Id"] = 2;

            // With a list type every row is added; with an entity type only the first row fills
            // it, so P_Id >= 2 gives "dos".
            ValoresColeccion coleccion = (ValoresColeccion)SqlHelper.ExecuteReader(Name, lista, typeof(ValoresColeccion));
            Fila fila = (Fila)SqlHelper.ExecuteReader(Name, entidad, typeof(Fila));
            entidad["P_Id"] = 9;

            Assert.Equal("dos", coleccion["TIPO"]["2"]);
            Assert.Equal(2, coleccion["TIPO"].Count);
            Assert.Equal("dos", fila.Nombre);
            // When no row matches, the entity form returns null instead of an empty entity.
            Assert.Null(SqlHelper.ExecuteReader(Name, entidad, typeof(Fila)));
        }

        [Fact]
        public void ExecuteDatasetFillsATable()
        {
            DataSet dataSet = SqlHelper.ExecuteDataset(Name, CommandType.Text, "SELECT ID, NOMBRE FROM PRUEBA_HELPER ORDER BY ID");

            Assert.Equal(2, dataSet.Tables[0].Rows.Count);
            Assert.Equal("dos", dataSet.Tables[0].Rows[1]["NOMBRE"]);
        }

        [Fact]
        public void FillDatasetNamesTheResultTablesInOrder()
        {
            DataSet dataSet = new DataSet();

            using (ConnectionWrapper wrapper = new ConnectionWrapper(Name))
            {
                // The result sets take the table names in order: the first becomes Ids and the
                // second Letras.
                SqlHelper.FillDataset(wrapper, CommandType.Text, "SELECT ID FROM PRUEBA_HELPER; SELECT 'x' AS LETRA",
                    dataSet, new[] { "Ids", "Letras" });
            }

            Assert.Equal(2, dataSet.Tables["Ids"].Rows.Count);
            Assert.Equal("x", dataSet.Tables["Letras"].Rows[0]["LETRA"]);
            // An empty table name causes an ArgumentException, which reaches the caller wrapped as
            // the InnerException of a TelnotraDataException.
            TelnotraDataException exception = Assert.Throws<TelnotraDataException>(() => SqlHelper.FillDataset(Name,
                CommandType.Text, "SELECT 1; SELECT 2", new DataSet(), new[] { "Uno", "" }));
            Assert.IsType<ArgumentException>(exception.InnerException);
        }

        [Fact]
        public void UpdateDatasetWritesAddedDeletedAndChangedRows()
        {
            using (DbConnection connection = SqlProviderFactory.CreateConnection())
            {
                DataSet dataSet = SqlHelper.ExecuteDataset(connection, CommandType.Text, "SELECT ID, NOMBRE FROM PRUEBA_HELPER ORDER BY ID");
                DataTable table = dataSet.Tables[0];
                table.Rows.Add(5, "cinco");
                // Delete on a loaded row only marks it as deleted and keeps it in the collection,
                // so Rows[1] below is still ID 2.
                table.Rows[0].Delete();
                table.Rows[1]["NOMBRE"] = "DOS";

                // The adapter runs the insert for added row 5, the delete for ID 1 and the update
                // for ID 2, taking each parameter value from its SourceColumn.
                SqlHelper.UpdateDataset(
                    Comando(connection, "INSERT INTO PRUEBA_HELPER VALUES (@ID, @NOMBRE)", "ID", "NOMBRE"),
                    Comando(connection, "DELETE FROM PRUEBA_HELPER WHERE ID = @ID", "ID"),
                    Comando(connection, "UPDATE PRUEBA_HELPER SET NOMBRE = @NOMBRE WHERE ID = @ID", "ID", "NOMBRE"),
                    dataSet, table.TableName);
            }

            Assert.Equal("cinco", Nombre(5));
            Assert.Null(Nombre(1));
            Assert.Equal("DOS", Nombre(2));
        }

        /// <summary>
        /// Each parameter is named after its column and bound to it through SourceColumn, which is
        /// how the update fills the values from each row.
        /// </summary>
        private static DbCommand Comando(DbConnection connection, string sql, params string[] columns)
        {
            DbCommand command = connection.CreateCommand();
            command.CommandText = sql;
            foreach (string column in columns)
            {
                DbParameter parameter = SqlProviderFactory.CreateParameter(column);
                parameter.SourceColumn = column;
                command.Parameters.Add(parameter);
            }
            return command;
        }

        [Fact]
        public void ExecuteXmlReaderJoinsTheFirstColumnOfEveryRow()
        {
            // The first column of every row is joined into one XML fragment, so the reader finds
            // two fila elements.
            XmlReader reader = SqlHelper.ExecuteXmlReader(Name, CommandType.Text,
                "SELECT CONCAT('<fila id=\"', ID, '\">', NOMBRE, '</fila>') FROM PRUEBA_HELPER ORDER BY ID");

            Assert.True(reader.ReadToFollowing("fila"));
            Assert.Equal("1", reader.GetAttribute("id"));
            Assert.True(reader.ReadToFollowing("fila"));
            // The second ReadToFollowing reaches the row with ID 2, whose content is "dos".
            Assert.Equal("dos", reader.ReadElementContentAsString());
        }

        [Fact]
        public void AFailingStatementNamesItsTextTypeParametersAndMaskedConnection()
        {
            // The missing table NO_EXISTE makes the server reject the statement.
            TelnotraDataException exception = Assert.Throws<TelnotraDataException>(() =>
                SqlHelper.ExecuteNonQuery(Name, CommandType.Text, "INSERT INTO NO_EXISTE VALUES (@P_Valor)", 0,
                    SqlProviderFactory.CreateParameter("P_Valor", 7)));

            // The exception carries the SQL text, the command type as a string, each parameter
            // value in Data under "TelnotraDataException:Param:" plus its name, and the connection
            // string with its credentials masked.
            Assert.Equal("INSERT INTO NO_EXISTE VALUES (@P_Valor)", exception.CommandSql);
            Assert.Equal("Text", exception.CommandType);
            Assert.Equal(7, exception.Data["TelnotraDataException:Param:P_Valor"]);
            Assert.Equal("Server=localhost;Database=telnotra;user=XXXXX;password=XXXXX;IgnoreCommandTransaction=true",
                exception.ConnectionString);
            // The message includes the inner exception's message.
            Assert.Contains(exception.InnerException.Message, exception.Message);
        }
    }
}
