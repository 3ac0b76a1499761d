/*
 * Checks MySqlProvider's collation options and its sequences, going through ConnectionWrapper and
 * SqlProviderFactory.
 */
using System;
using System.Data;
using Telnotra.Data.Wrappers;
using Xunit;

namespace Telnotra.Data.Tests
{
    public class ProviderTests
    {
        private const string Name = "Telnotra";

        /// <summary>
        /// Compare sets an option on a fresh session and then tests 'a' = 'A' and 'a' = 'á' under
        /// the session collation, returning two digits where 1 means equal.
        /// </summary>
        private static string Compare(Action<ConnectionWrapper> setOption)
        {
            using (ConnectionWrapper wrapper = new ConnectionWrapper(Name))
            {
                setOption(wrapper);
                using (IDataReader reader = SqlHelper.ExecuteReader(wrapper, CommandType.Text, "SELECT 'a' = 'A', 'a' = 'á'"))
                {
                    reader.Read();
                    return reader.GetInt32(0) + "" + reader.GetInt32(1);
                }
            }
        }

        [Fact]
        public void OptionsChangeHowTheSessionCompares()
        {
            // BINARY maps to utf8mb4_bin, where both pairs differ ("00"); LINGUISTIC, ANSI and
            // BINARY_AI ignore case and accents ("11"); BINARY_CI ignores only case, so 'a' = 'A'
            // holds but 'a' = 'á' does not ("10").
            Assert.Equal("00", Compare(wrapper => wrapper.SetComparisonOption(SqlComparisonOptions.BINARY)));
            Assert.Equal("11", Compare(wrapper => wrapper.SetComparisonOption(SqlComparisonOptions.LINGUISTIC)));
            Assert.Equal("11", Compare(wrapper => wrapper.SetComparisonOption(SqlComparisonOptions.ANSI)));
            Assert.Equal("00", Compare(wrapper => wrapper.SetSortOption(SqlSortOptions.BINARY)));
            Assert.Equal("10", Compare(wrapper => wrapper.SetSortOption(SqlSortOptions.BINARY_CI)));
            Assert.Equal("11", Compare(wrapper => wrapper.SetSortOption(SqlSortOptions.BINARY_AI)));
        }

        [Fact]
        public void SequencesGiveTheNextValues()
        {
            // IF NOT EXISTS and REPLACE let the setup run again on the same database without
            // failing or adding a second row 41.
            SqlHelper.ExecuteNonQuery(Name, CommandType.Text, "CREATE SEQUENCE IF NOT EXISTS SEQ_PRUEBA");
            SqlHelper.ExecuteNonQuery(Name, CommandType.Text,
                "CREATE TABLE IF NOT EXISTS PRUEBA_SECUENCIA (ID INT NOT NULL PRIMARY KEY)");
            SqlHelper.ExecuteNonQuery(Name, CommandType.Text, "REPLACE INTO PRUEBA_SECUENCIA VALUES (41)");

            ISequence sequence = SqlProviderFactory.CreateSequence("SEQ_PRUEBA");
            // The sequence's current value depends on earlier runs, so the test checks only that
            // the next call is one higher.
            long first = sequence.GetNextValue();

            Assert.Equal(first + 1, sequence.GetNextValue(Name));
            // The table form returns MAX(ID) + 1, which is 41 + 1 = 42 while 41 is the largest ID.
            Assert.Equal(42, SqlProviderFactory.CreateSequence("PRUEBA_SECUENCIA", "ID").GetNextValue());
        }
    }
}
