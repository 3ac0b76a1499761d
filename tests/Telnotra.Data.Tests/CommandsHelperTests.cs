/*
 * Tests the CommandsHelper catalog, which maps names such as "Group.Name" to Command definitions
 * kept in the ZD_COMMANDS table with a group column. Guardar writes rows into that table directly,
 * Load and Reload bring them into the shared provider, and GetCommand looks them up by name. The
 * catalog is static shared state, which is why the assembly attribute turns off parallel test runs
 * and the nested Inicio class can put the catalog back in its unloaded state.
 */
using System;
using System.Data;
using System.Threading;
using System.Threading.Tasks;
using Telnotra.Data.Commands;
using Telnotra.Data.Wrappers;
using Xunit;

// One test forgets the shared catalog, which the other classes use.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Telnotra.Data.Tests
{
    public class CommandsHelperTests
    {
        private const string Name = "Telnotra";

        /// <summary>
        /// REPLACE INTO overwrites the row with the same key so a test can rewrite a command; type
        /// 4 and version 2.5 come back as CommandType.StoredProcedure and 2.5m in
        /// ReloadPicksUpAChangedRow.
        /// </summary>
        private static void Guardar(string name, string grupo, string sql)
        {
            SqlHelper.ExecuteNonQuery(Name, CommandType.Text,
                "REPLACE INTO ZD_COMMANDS (name, grp, `sql`, version, type) VALUES (@P_Name, @P_Grp, @P_Sql, 2.5, 4)", 0,
                SqlProviderFactory.CreateParameter("P_Name", name), SqlProviderFactory.CreateParameter("P_Grp", grupo),
                SqlProviderFactory.CreateParameter("P_Sql", sql));
        }

        /// <summary>
        /// Forgets the shared provider, as before the first use.
        /// </summary>
        private class Inicio : CommandsHelper
        {
            /// <summary>
            /// _Provider can only be reached from a subclass, which is why this class derives from
            /// CommandsHelper.
            /// </summary>
            public static void Olvidar()
            {
                _Provider = null;
            }
        }

        [Fact]
        public void ACommandAskedForWhileTheGroupsLoadWaitsForThem()
        {
            // Starting from an unloaded catalog makes the LoadProvider call below the first load.
            Inicio.Olvidar();
            using (ConnectionWrapper bloqueo = new ConnectionWrapper(Name))
            {
                // The lock keeps the first load waiting in the read of its group.
                SqlHelper.ExecuteNonQuery(bloqueo, CommandType.Text, "LOCK TABLES ZD_COMMANDS WRITE");
                // LoadProvider runs on its own long-running task and blocks on the locked table,
                // and the sleep gives it time to get there.
                Task carga = Task.Factory.StartNew(CommandsHelper.LoadProvider, TaskCreationOptions.LongRunning);
                Thread.Sleep(500);
                // GetCommand is called while that load is still blocked; the test expects it to
                // wait and then return the command.
                Task<Command> pedido = Task.Factory.StartNew(() => CommandsHelper.GetCommand("ListaValores.ObtenerPorCampo"), TaskCreationOptions.LongRunning);
                Thread.Sleep(200);
                // Releasing the lock lets the load finish; pedido.Result then blocks until the
                // lookup has returned.
                SqlHelper.ExecuteNonQuery(bloqueo, CommandType.Text, "UNLOCK TABLES");
                carga.Wait();

                Assert.Equal("SELECT VALOR, DESCRIPCION FROM LISTA_VALORES WHERE TCAMPO = @P_TCAMPO", pedido.Result.Sql);
            }
        }

        [Fact]
        public void TheConfiguredGroupIsLoadedAtFirstUse()
        {
            // No Load call comes first, so this lookup depends on the group being loaded on first
            // use.
            Command command = CommandsHelper.GetCommand("ListaValores.ObtenerPorCampo");

            Assert.Equal("SELECT VALOR, DESCRIPCION FROM LISTA_VALORES WHERE TCAMPO = @P_TCAMPO", command.Sql);
            Assert.Equal(CommandType.Text, command.Type);
        }

        [Fact]
        public void AnUnknownNameGivesAnArgumentException()
        {
            ArgumentException exception = Assert.Throws<ArgumentException>(() => CommandsHelper.GetCommand("Pruebas.NoExiste"));

            // ParamName carries the name that was not found.
            Assert.Equal("Pruebas.NoExiste", exception.ParamName);
        }

        [Fact]
        public void ACreatedCommandIsInTheCatalog()
        {
            // The third argument is stored as the definition's Cursors string.
            CommandsHelper.CreateCommand("Pruebas.Creado", "SELECT 1", "CURSOR1");

            Command command = CommandsHelper.GetCommand("Pruebas.Creado");

            Assert.Equal("SELECT 1", command.Sql);
            Assert.Equal("CURSOR1", command.Definition.Cursors);
        }

        [Fact]
        public void LoadBringsTheCommandsOfEveryGroup()
        {
            Guardar("PruebasCarga.Uno", "PruebasCarga", "proc_Uno");

            // Load with no group argument loads every group, including the one written just
            // before.
            CommandsHelper.Load();

            Assert.Equal("proc_Uno", CommandsHelper.GetCommand("PruebasCarga.Uno").Sql);
        }

        [Fact]
        public void ReloadPicksUpAChangedRow()
        {
            Guardar("PruebasRecarga.Uno", "PruebasRecarga", "proc_Antes");
            CommandsHelper.Load("PruebasRecarga");
            Command antes = CommandsHelper.GetCommand("PruebasRecarga.Uno");

            Guardar("PruebasRecarga.Uno", "PruebasRecarga", "proc_Despues");
            // Reload reads the loaded groups again, while antes, fetched before the reload, keeps
            // proc_Antes.
            CommandsHelper.GetCurrentProvider().Reload();
            Command despues = CommandsHelper.GetCommand("PruebasRecarga.Uno");

            Assert.Equal("proc_Antes", antes.Sql);
            Assert.Equal("proc_Despues", despues.Sql);
            Assert.Equal(CommandType.StoredProcedure, despues.Type);
            Assert.Equal(2.5m, despues.Version);
        }

        [Fact]
        public void GetCommandWithArgumentsDeclaresTheNamedParameters()
        {
            // The extra arguments name the parameters declared on the returned command; here
            // P_Clave is the only key.
            Command command = CommandsHelper.GetCommand("ListaValores.ObtenerColeccion", "P_Clave");

            Assert.Equal(new[] { "P_Clave" }, command.Parameters.Keys);
        }
    }
}
