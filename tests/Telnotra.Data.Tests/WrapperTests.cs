using System.Data;
using System.Data.Common;
using Telnotra.Data.Wrappers;
using Xunit;

namespace Telnotra.Data.Tests
{
    public class WrapperTests
    {
        private const string Name = "Telnotra";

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
            using (TransactionWrapper wrapper = new AutoCommitTransactionWrapper(Name))
            {
                Insertar(wrapper, 3);
            }

            Assert.Equal(1, Contar(3));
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

            Assert.Equal(1, Contar(4));
        }
    }
}
