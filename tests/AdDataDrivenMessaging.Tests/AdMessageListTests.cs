/*
 * Tests AdMessageList against a PostgreSQL database reached through the DefaultConnection entry,
 * using Npgsql for the tests' own setup and checks. xUnit creates a new instance for each test, so
 * the constructor inserts three TestForm rows before every test and Dispose deletes them
 * afterwards. Tests of key matching run against the in-memory Lookup list, and the other tests
 * load rows through GetMessageList. The logging tests note the length of log.txt before the call
 * and search only the text appended after it.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data.SqlClient;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using AdDataDrivenMessaging;
using Npgsql;
using Xunit;

namespace AdDataDrivenMessaging.Tests
{
    // One class, so the tests that share log.txt and the test rows run one at a time.
    public class AdMessageListTests : IDisposable
    {
        /// <summary>
        /// Stored in the Hello row by the constructor and expected back unchanged from
        /// GetMessageList.
        /// </summary>
        static readonly DateTime TestCreatedOn = new DateTime(2026, 1, 2, 13, 4, 5);

        /// <summary>
        /// Built in memory so GetMessage can be tested without the database, and the keys overlap
        /// on purpose: Save appears under Form1 twice, and number 2 appears under two forms, so the
        /// tests can tell which match is taken first.
        /// </summary>
        static readonly List<sys_Messages> Lookup = new List<sys_Messages>
        {
            new sys_Messages(1, "Save", 1, "Form1", "first", null, null, null, null),
            new sys_Messages(2, "Save", 2, "Form1", "second", null, null, null, null),
            new sys_Messages(3, "Load", 2, "Form2", "third", null, null, null, null),
            new sys_Messages(4, "Save", 3, "Form2", "fourth", null, null, null, null),
            new sys_Messages(5, "SqlException", 547, "Exception", "sql 547", null, null, null, null),
        };

        public AdMessageListTests()
        {
            // Adds three TestForm rows: two share MessageName Greeting with different numbers, and
            // one has a name holding an escaped quote and a null number and date, for the filter
            // and null tests.
            Execute("insert into sys_Messages (ClassName, MessageName, MessageNumber, Message, CreatedOn) values " +
                "(@c, 'Greeting', 7, 'Hello', @on), (@c, 'It''s', null, 'Quoted', null), (@c, 'Greeting', 8, 'Hello again', null)",
                new NpgsqlParameter("c", "TestForm"), new NpgsqlParameter("on", TestCreatedOn));
        }

        public void Dispose()
        {
            // Runs after each test, pass or fail, so no TestForm rows carry over into the next
            // test.
            Execute("delete from sys_Messages where ClassName = @c", new NpgsqlParameter("c", "TestForm"));
        }

        static long Execute(string sql, params NpgsqlParameter[] parameters)
        {
            using (var connection = new NpgsqlConnection(ConfigurationManager.ConnectionStrings["DefaultConnection"].ConnectionString))
            using (var command = new NpgsqlCommand(sql, connection))
            {
                connection.Open();
                command.Parameters.AddRange(parameters);
                // ExecuteScalar returns null for the insert and delete, which becomes 0, and for
                // the count query it returns its single value, which Convert turns into a long.
                return Convert.ToInt64(command.ExecuteScalar() ?? 0L);
            }
        }

        [Fact]
        public void GetMessage_FindsTheFirstMatchForEachKeyCombination()
        {
            // A class name alone: the first Form2 row is third, which comes ahead of fourth.
            Assert.Equal("third", AdMessageList.GetMessage(Lookup, "Form2"));
            // Class and message name together choose fourth over third.
            Assert.Equal("fourth", AdMessageList.GetMessage(Lookup, "Form2", "Save"));
            Assert.Equal("second", AdMessageList.GetMessage(Lookup, "Form1", 2));
            // A number alone: the first row numbered 2 is second, which comes ahead of third.
            Assert.Equal("second", AdMessageList.GetMessage(Lookup, 2));
            // Spaces around the names are expected to be ignored.
            Assert.Equal("second", AdMessageList.GetMessage(Lookup, " Form1 ", " Save ", 2));
            // A null or empty class name is expected to leave the class unfiltered.
            Assert.Equal("fourth", AdMessageList.GetMessage(Lookup, null, "Save", 3));
            Assert.Equal("third", AdMessageList.GetMessage(Lookup, "", "Load", null));
        }

        [Fact]
        public void GetMessage_ReportsNotFoundAndNullList()
        {
            // The not-found text names the keys that were asked for, with 0 in place of a missing
            // number.
            Assert.Equal("Message not found. Class Name: Form1 Message Name: Load Message Number: 0",
                Assert.Throws<ApplicationException>(() => AdMessageList.GetMessage(Lookup, "Form1", "Load")).Message);
            // Null and empty names both appear as empty text.
            Assert.Equal("Message not found. Class Name:  Message Name:  Message Number: 0",
                Assert.Throws<ApplicationException>(() => AdMessageList.GetMessage(Lookup, "", null, null)).Message);
            // A null list has its own message rather than being reported as a missing match.
            Assert.Equal("Message list is not initialised.",
                Assert.Throws<ApplicationException>(() => AdMessageList.GetMessage(null, "Form1")).Message);
        }

        [Fact]
        public void GetMessage_ForAnException_AnswersFromTheTableLoadedFromTheDatabase()
        {
            // Null keys load every row, so the test needs the database to hold a message for
            // ArgumentException.
            var list = AdMessageList.GetMessageList(null, null, null);
            Assert.Equal("A value given to the program is not valid.", AdMessageList.GetMessage(list, new ArgumentException("raw")));
        }

        [Fact]
        public void GetMessage_ForAnException_ChoosesByExactType()
        {
            var list = AdMessageList.GetMessageList("Exception", null, null);
            Assert.Equal("The program used something that is not there.", AdMessageList.GetMessage(list, new NullReferenceException()));
            Assert.Equal("A value given to the program is out of range.", AdMessageList.GetMessage(list, new ArgumentOutOfRangeException()));
            // ArgumentNullException derives from ArgumentException, yet its own text comes back,
            // so the lookup is expected to match the exact type and to fall back to the
            // exception's Message when no row matches.
            Assert.Equal("raw null", AdMessageList.GetMessage(list, new ArgumentNullException(null, "raw null")));
            Assert.Equal("for the user", AdMessageList.GetMessage(list, new ApplicationException("for the user")));
        }

        [Fact]
        public void GetMessage_ForASqlException_LooksUpTheNumberOfItsFirstError()
        {
            // A SqlException is looked up under class Exception, name SqlException and the Number
            // of its error.
            Assert.Equal("sql 547", AdMessageList.GetMessage(Lookup, MakeSqlException(547)));
            Assert.StartsWith("Message not found. Class Name: Exception Message Name: SqlException Message Number: 2627",
                Assert.Throws<ApplicationException>(() => AdMessageList.GetMessage(Lookup, MakeSqlException(2627))).Message);
        }

        // No SQL Server runs here, so the exception is built through Mono's internal members.
        static SqlException MakeSqlException(int number)
        {
            const BindingFlags Internal = BindingFlags.NonPublic | BindingFlags.Instance;
            // Selects the one internal SqlError constructor that takes eight arguments and passes
            // the error number as its first argument.
            var error = typeof(SqlError).GetConstructors(Internal).Single(c => c.GetParameters().Length == 8)
                .Invoke(new object[] { number, (byte)0, (byte)16, "server", "error " + number, "proc", 1, null });
            // Passing true lets Activator call the collection's non-public parameterless
            // constructor.
            var errors = (SqlErrorCollection)Activator.CreateInstance(typeof(SqlErrorCollection), true);
            typeof(SqlErrorCollection).GetMethod("Add", Internal).Invoke(errors, new[] { error });
            // The two parameter types pin down the exact overload of the internal static
            // CreateException factory, which wraps the collection in a SqlException.
            return (SqlException)typeof(SqlException).GetMethod("CreateException", BindingFlags.NonPublic | BindingFlags.Static, null,
                new[] { typeof(SqlErrorCollection), typeof(string) }, null).Invoke(null, new object[] { errors, "15.0" });
        }

        [Fact]
        public void GetMessage_ForAnException_LogsItEvenWhenTheListIsNull()
        {
            // If the file does not exist yet, the offset is 0 and the whole file is searched.
            long before = File.Exists("log.txt") ? new FileInfo("log.txt").Length : 0;
            // A unique message stops an entry left by an earlier run from passing the check.
            var ex = new InvalidOperationException("logged " + Guid.NewGuid());
            // Even with a null list the call throws, but the exception is expected in the log
            // first.
            Assert.Throws<ApplicationException>(() => AdMessageList.GetMessage(null, ex));
            Assert.Contains(ex.Message, File.ReadAllText("log.txt").Substring((int)before));
        }

        [Fact]
        public void WriteToLog_AppendsAStampedEntryToLogTxt()
        {
            long before = File.Exists("log.txt") ? new FileInfo("log.txt").Length : 0;
            // Starts one second back, because the stamp keeps only whole seconds and could
            // otherwise read earlier than start.
            DateTime start = DateTime.Now.AddSeconds(-1);
            Exception ex;
            // The exception is thrown and caught so that StackTrace is filled in; an exception
            // that is never thrown has none.
            try { throw new InvalidOperationException("entry " + Guid.NewGuid()); } catch (Exception e) { ex = e; }

            AdMessageList.WriteToLog(ex);

            string entry = File.ReadAllText("log.txt").Substring((int)before);
            // The entry opens with the stamp followed by a space and CRLF, and it is parsed in the
            // current culture because the month is written as a name.
            DateTime stamp = DateTime.ParseExact(entry.Substring(0, entry.IndexOf(" \r\n")), "yyyyMMMdd HH:mm:ss", CultureInfo.CurrentCulture);
            Assert.InRange(stamp, start, DateTime.Now);
            Assert.Contains("Message: " + ex.Message, entry);
            Assert.Contains("Stack Trace: " + ex.StackTrace, entry);
            Assert.EndsWith("------------------------------------------- \r\n", entry);
        }

        [Fact]
        public void GetMessageList_LoadsRowsFromSysMessages()
        {
            // The count only agrees if Execute and GetMessageList reach the same database, and
            // null keys mean no filter.
            Assert.Equal(Execute("select count(*) from sys_Messages"), AdMessageList.GetMessageList(null, null, null).Count);

            var rows = AdMessageList.GetMessageList("TestForm", null, null);
            // OrderBy makes the check independent of the order in which the rows come back.
            Assert.Equal(new[] { "Hello", "Hello again", "Quoted" }, rows.Select(r => r.Message).OrderBy(m => m));
            var hello = rows.Single(r => r.Message == "Hello");
            Assert.True(hello.MessageId > 0);
            Assert.Equal(TestCreatedOn, hello.CreatedOn);
            var quoted = rows.Single(r => r.Message == "Quoted");
            // Database nulls are expected to come back as null on these nullable properties.
            Assert.Null(quoted.MessageNumber);
            Assert.Null(quoted.CreatedOn);
        }

        [Fact]
        public void GetMessageList_FiltersByEachKeyOverEitherConnection()
        {
            Assert.Equal(new[] { "Hello", "Hello again" }, AdMessageList.GetMessageList("TestForm", "Greeting", null).Select(r => r.Message).OrderBy(m => m));
            // Name and number together narrow the two Greeting rows down to one.
            Assert.Equal("Hello again", AdMessageList.GetMessageList(null, "Greeting", 8).Single().Message);
            // A key that contains a quote must still match its row.
            Assert.Equal("Quoted", AdMessageList.GetMessageList(null, "It's", null).Single().Message);
            // The fourth argument names another connectionStrings entry, which must reach the same
            // rows.
            Assert.Equal("Hello", AdMessageList.GetMessageList("TestForm", null, 7, "SecondConnection").Single().Message);
            // A connection name that is missing from the config makes the call throw, and
            // ThrowsAny accepts any exception type.
            Assert.ThrowsAny<Exception>(() => AdMessageList.GetMessageList("TestForm", null, 7, "NoSuchConnection"));
        }
    }
}
