/*
 * Runs SqlHelper commands through three wrappers against the connection named Telnotra, then
 * checks the end state by counting rows with separate commands. Each test starts from an empty
 * PRUEBA_WRAPPER table and uses its own ids, so committed and rolled-back rows can be told apart.
 */
using System.Data;
using System.Data.Common;
using Telnotra.Data.Wrappers;
using Xunit;

namespace Telnotra.Data.Tests
{
    public class WrapperTests
    {
        private const string Name = "Telnotra";

        /// <summary>
        /// xUnit builds a new instance for each test, so this runs before every one; without the
        /// DELETE, a rerun would hit the primary key on ids committed earlier.
        /// </summary>
        public WrapperTests()
        {
            SqlHelper.ExecuteNonQuery(Name, CommandType.Text,
                "CREATE TABLE IF NOT EXISTS PRUEBA_WRAPPER (ID INT NOT NULL PRIMARY KEY)");
            SqlHelper.ExecuteNonQuery(Name, CommandType.Text, "DELETE FROM PRUEBA_WRAPPER");
        }

        private static void Insertar(ISqlWrapper wrapper, int id)
        {
            SqlHelper.ExecuteNonQuery(wrapper, CommandType.Text, "INSERT INTO PRUEBA_WRAPPER VALUES (@P_Id)", 0,
                SqlProviderFactory.CreateParameter("P_Id", id));
        }

        private static long Contar(int id)
        {
            // The cast unboxes, so the scalar must come back as a 64-bit integer.
            return (long)SqlHelper.ExecuteScalar(Name, CommandType.Text, "SELECT COUNT(*) FROM PRUEBA_WRAPPER WHERE ID = " + id);
        }

        [Fact]
        public void TransactionWrapperCommitsOnCommitAndRollsBackOnDispose()
        {
            using (TransactionWrapper wrapper = new TransactionWrapper(Name))
            {
                Insertar(wrapper, 1);
                wrapper.Commit();
            }
            // No Commit here: the test expects disposing at the end of the block to roll back id
            // 2.
            using (TransactionWrapper wrapper = new TransactionWrapper(Name))
            {
                Insertar(wrapper, 2);
            }

            Assert.Equal(1, Contar(1));
            Assert.Equal(0, Contar(2));
        }

        [Fact]
        public void AutoCommitTransactionWrapperCommitsOnDispose()
        {
            // Held as a TransactionWrapper, but this subclass is expected to commit on dispose.
            using (TransactionWrapper wrapper = new AutoCommitTransactionWrapper(Name))
            {
                Insertar(wrapper, 3);
            }

            Assert.Equal(1, Contar(3));
        }

        /// <summary>
        /// The session is killed from another connection, so the rollback or commit of dispose
        /// fails; the connection is closed all the same.
        /// </summary>
        private static void DisposeFalla(TransactionWrapper wrapper)
        {
            // Kept before dispose so its state can still be read afterwards.
            DbConnection connection = wrapper.Connection;
            // The id is read on the wrapper's own session, but the kill runs on a separate
            // connection opened by name.
            SqlHelper.ExecuteNonQuery(Name, CommandType.Text, "KILL @P_Id", 0,
                SqlProviderFactory.CreateParameter("P_Id", SqlHelper.ExecuteScalar(wrapper, CommandType.Text, "SELECT CONNECTION_ID()")));

            Assert.ThrowsAny<DbException>(() => wrapper.Dispose());
            Assert.Equal(ConnectionState.Closed, connection.State);
        }

        [Fact]
        public void AFailedRollbackOrCommitOnDisposeStillClosesTheConnection()
        {
            // One wrapper rolls back on dispose and the other commits, so both paths are checked.
            DisposeFalla(new TransactionWrapper(Name));
            DisposeFalla(new AutoCommitTransactionWrapper(Name));
        }

        [Fact]
        public void ConnectionWrapperLeavesABorrowedOpenConnectionOpen()
        {
            using (DbConnection connection = SqlProviderFactory.CreateConnection())
            {
                using (ConnectionWrapper wrapper = new ConnectionWrapper(connection))
                {
                    Insertar(wrapper, 4);
                }

                Assert.Equal(ConnectionState.Open, connection.State);
            }

            // Counted on a separate connection, so the insert made through the borrowed connection
            // must be visible without any commit.
            Assert.Equal(1, Contar(4));
        }
    }
}
