/*
 * Tests DAValoresCampo's two reads of LISTA_VALORES. Before each test, the constructor replaces
 * the rows of key PRUEBA_DA with two values for PRUEBA_ESTADO and one for PRUEBA_TIPO.
 */
using System.Data;
using System.Data.Common;
using Telnotra.Entities;
using Xunit;

namespace Telnotra.Data.Tests
{
    public class DAValoresCampoTests
    {
        private const string Name = "Telnotra";

        public DAValoresCampoTests()
        {
            SqlHelper.ExecuteNonQuery(Name, CommandType.Text, "DELETE FROM LISTA_VALORES WHERE CLAVE = 'PRUEBA_DA'");
            // The assertions read these columns back as key, field, value and description, in that
            // order.
            SqlHelper.ExecuteNonQuery(Name, CommandType.Text,
                "INSERT INTO LISTA_VALORES VALUES ('PRUEBA_DA', 'PRUEBA_ESTADO', 'A', 'Alta'), " +
                "('PRUEBA_DA', 'PRUEBA_ESTADO', 'B', 'Baja'), ('PRUEBA_DA', 'PRUEBA_TIPO', 'F', 'Fijo')");
        }

        [Fact]
        public void ObtenerColeccionGroupsTheRowsOfTheKeyByField()
        {
            // Selecting by key returns the rows grouped by field; the two PRUEBA_ESTADO rows share
            // one inner ValoresCampo.
            ValoresColeccion coleccion = DAValoresCampo.ObtenerColeccion("PRUEBA_DA");

            Assert.Equal(new[] { "PRUEBA_ESTADO", "PRUEBA_TIPO" }, coleccion.Keys);
            Assert.Equal("Baja", coleccion["PRUEBA_ESTADO"]["B"]);
            Assert.Equal("Fijo", coleccion["PRUEBA_TIPO"]["F"]);
        }

        [Fact]
        public void ObtenerValoresReadsTheValuesOfTheField()
        {
            // This read selects by field alone, so the count of 2 holds only while no other key
            // has PRUEBA_ESTADO rows.
            ValoresCampo valores = DAValoresCampo.ObtenerValores("PRUEBA_ESTADO");

            Assert.Equal(2, valores.Count);
            Assert.Equal("Alta", valores["A"]);
        }

        [Fact]
        public void BothRunOnTheCallersConnectionAndLeaveItOpen()
        {
            using (DbConnection connection = SqlProviderFactory.CreateConnection())
            {
                // The overloads that take a connection run on the caller's connection and leave it
                // open, as the state check afterwards shows.
                Assert.Equal(2, DAValoresCampo.ObtenerColeccion("PRUEBA_DA", connection)["PRUEBA_ESTADO"].Count);
                Assert.Equal("Fijo", DAValoresCampo.ObtenerValores("PRUEBA_TIPO", connection)["F"]);
                Assert.Equal(ConnectionState.Open, connection.State);
            }
        }
    }
}
