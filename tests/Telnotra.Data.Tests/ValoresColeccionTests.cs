/*
 * Checks that ValoresColeccion, built from a data reader over field, value and description
 * columns, groups rows by field and keeps both the fields and each field's values in the order
 * they were read.
 */
using System.Data;
using System.Linq;
using Telnotra.Entities;
using Xunit;

namespace Telnotra.Data.Tests
{
    public class ValoresColeccionTests
    {
        [Fact]
        public void RowsAreGroupedByFieldInTheOrderRead()
        {
            DataTable table = new DataTable();
            table.Columns.Add("TCAMPO");
            table.Columns.Add("VALOR");
            table.Columns.Add("DESCRIPCION");
            table.Rows.Add("ESTADO", "B", "Baja");
            table.Rows.Add("TIPO", "F", "Fijo");
            // ESTADO comes back after TIPO, so no second ESTADO key may appear and B must stay
            // ahead of A.
            table.Rows.Add("ESTADO", "A", "Alta");

            ValoresColeccion coleccion = new ValoresColeccion(table.CreateDataReader());

            Assert.Equal(new[] { "ESTADO", "TIPO" }, coleccion.Keys.ToArray());
            Assert.Equal(new[] { "B", "A" }, coleccion["ESTADO"].Keys.ToArray());
            Assert.Equal("Alta", coleccion["ESTADO"]["A"]);
            Assert.Equal("Fijo", coleccion["TIPO"]["F"]);
        }
    }
}
