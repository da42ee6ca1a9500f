/*
 * Looks up user-facing message texts stored as sys_Messages rows. GetMessageList loads rows from
 * the database, optionally filtered, and the GetMessage overloads search such a loaded list in
 * memory by any mix of class name, message name and number. The list is not cached here, so
 * callers load it first and pass it into every GetMessage call. The exception overload of
 * GetMessage logs the exception to a text file, then maps a few exception types to stored texts
 * under the class name "Exception". sys_Messages is the row entity whose attributes describe its
 * columns to the data access library, and MySettings exposes one shared settings instance.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Linq;
using System.Text;
using System.IO;
using System.Data;
using System.Data.SqlClient;
using Microsoft.VisualBasic;

using AdSqlDataAccessLib;


namespace AdDataDrivenMessaging
{
    /// <summary>
    /// Holds only static members and keeps no state of its own; the message list is always supplied
    /// by the caller.
    /// </summary>
    public class AdMessageList
    {

        /// <summary>
        /// Appends a time stamp, message, source and stack trace, then a dashed separator line, to
        /// log.txt, resolved against the current working directory.
        /// </summary>
        static public void WriteToLog(Exception ex)
        {

            // Each value placeholder is followed by a vbCrLf placeholder, so the time stamp,
            // message, source, stack trace and separator each end their own line; "yyyyMMMdd"
            // writes the year, the abbreviated month name and the day with no separators.
            string stringFormat = "{0} {1} Message: {2} {3} Source: {4} {5} Stack Trace: {6} {7} {8} {9}";
            // AppendAllText creates log.txt if it does not exist and opens and closes it on each
            // call.
            File.AppendAllText("log.txt", string.Format(stringFormat, DateAndTime.Now.ToString("yyyyMMMdd HH:mm:ss"),  Microsoft.VisualBasic.Constants.vbCrLf, ex.Message, Microsoft.VisualBasic.Constants.vbCrLf, ex.Source, Microsoft.VisualBasic.Constants.vbCrLf, ex.StackTrace, Microsoft.VisualBasic.Constants.vbCrLf, "-------------------------------------------", Microsoft.VisualBasic.Constants.vbCrLf));
        }

        /// <summary>
        /// Returns the first message whose ClassName matches; name and number are passed as absent,
        /// so they are ignored.
        /// </summary>
        static public string GetMessage(List<sys_Messages> messageList, string className)
        {
            try
            {
                return GetMessage(messageList, className, null, null);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Matches on class name and message name only; any MessageNumber on the row is ignored.
        /// </summary>
        static public string GetMessage(List<sys_Messages> messageList, string className, string messageName)
        {
            try
            {
                return GetMessage(messageList, className, messageName, null);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Matches on class name and number; the row's MessageName is ignored.
        /// </summary>
        static public string GetMessage(List<sys_Messages> messageList, string className, int? messageNumber)
        {
            try
            {
                return GetMessage(messageList, className, null, messageNumber);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Matches on number alone, across every class and name.
        /// </summary>
        static public string GetMessage(List<sys_Messages> messageList, int? messageNumber)
        {
            try
            {
                return GetMessage(messageList, null, null, messageNumber);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// The criteria given decide which single branch in the loop can match. The list is scanned
        /// in order and the first matching row wins, so duplicates after it are never returned.
        /// String comparisons use == and are therefore case sensitive. For example, with a row
        /// ClassName "Exception", MessageName "SqlException", MessageNumber 5, the call
        /// ("Exception", "SqlException", 5) returns that row's Message, while ("Exception",
        /// "SqlException", 7) finds nothing and throws.
        /// </summary>
        static public string GetMessage(List<sys_Messages> messageList, string className, string messageName, int? messageNumber)
        {

            // A null list is rejected up front; an empty list falls through the loop and ends in
            // the not-found exception.
            if (messageList is null)
            {
                throw new ApplicationException("Message list is not initialised.");
            }

            // Trimming happens before the emptiness tests in the loop, so a class name of only
            // spaces becomes "" and is then treated as absent, not as a criterion.
            if (string.IsNullOrEmpty(className) == false)
            {
                className = className.Trim();
            }

            if (string.IsNullOrEmpty(messageName) == false)
            {
                messageName = messageName.Trim();
            }

            // Each pass evaluates all seven branches, but their conditions exclude one another, so
            // at most one of them can match a given row.
            foreach (var message in messageList)
            {
                // A row whose MessageNumber is null never matches a branch that tests the number,
                // because the lifted == compares null with a value as false.
                if (string.IsNullOrEmpty(className) == false && string.IsNullOrEmpty(messageName) == false && messageNumber.HasValue)
                {
                    if (message.ClassName == className && message.MessageName == messageName && message.MessageNumber == messageNumber)
                    {
                        return message.Message;
                    }
                }

                if (string.IsNullOrEmpty(className) == false && string.IsNullOrEmpty(messageName) == false && messageNumber.HasValue == false)
                {
                    if (message.ClassName == className && message.MessageName == messageName)
                    {
                        return message.Message;
                    }
                }

                // A blank message name with no number returns the first row of that class,
                // whatever its name or number.
                if (string.IsNullOrEmpty(className) == false && string.IsNullOrEmpty(messageName) && messageNumber.HasValue == false)
                {
                    if (message.ClassName == className)
                    {
                        return message.Message;
                    }
                }

                if (string.IsNullOrEmpty(className) == false && string.IsNullOrEmpty(messageName) && messageNumber.HasValue)
                {
                    if (message.ClassName == className && message.MessageNumber == messageNumber)
                    {
                        return message.Message;
                    }
                }

                if (string.IsNullOrEmpty(className) && string.IsNullOrEmpty(messageName) == false && messageNumber.HasValue)
                {
                    if (message.MessageName == messageName && message.MessageNumber == messageNumber)
                    {
                        return message.Message;
                    }
                }

                if (string.IsNullOrEmpty(className) && string.IsNullOrEmpty(messageName) == false && messageNumber.HasValue == false)
                {
                    if (message.MessageName == messageName)
                    {
                        return message.Message;
                    }
                }

                // When class and name are both absent and no number is given, none of the seven
                // branches applies and every row is skipped.
                if (string.IsNullOrEmpty(className) && string.IsNullOrEmpty(messageName) && messageNumber.HasValue)
                {
                    if (message.MessageNumber == messageNumber)
                    {
                        return message.Message;
                    }
                }

            }

            // Absent criteria are replaced only for the error text, so a missing number is
            // reported as 0, the same as a requested number 0.
            if (string.IsNullOrEmpty(className))
                className = "";
            if (string.IsNullOrEmpty(messageName))
                messageName = "";
            if (messageNumber.HasValue == false)
                messageNumber = 0;

            // Reaching this point means no row matched, including the case where no criterion was
            // given at all.
            throw new ApplicationException(string.Format("Message not found. Class Name: {0} Message Name: {1} Message Number: {2}", className, messageName, messageNumber));
        }

        /// <summary>
        /// Writes the exception to log.txt before anything else, so it is logged even when the list
        /// is null and the method throws.
        /// </summary>
        static public string GetMessage(List<sys_Messages> messageList, Exception ex)
        {
            WriteToLog(ex);
            string returnValue;

            if (messageList is null)
            {
                throw new ApplicationException("Message list is not initialised.");
            }

            // The tests compare exact runtime types, so a subclass of any listed type does not
            // match here and falls to the last branch, returning its own Message.
            if (ex.GetType() == typeof(ApplicationException))
            {
                returnValue = ex.Message;
            }
            else if (ex.GetType() == typeof(System.ArgumentException))
            {
                returnValue = GetMessage(messageList, "Exception", "ArgumentException");
            }
            else if (ex.GetType() == typeof(System.Data.SqlClient.SqlException))
            {
                // The lookup uses the number of the first entry in the exception's Errors
                // collection. If no row exists for that class, name and number, GetMessage throws
                // instead of returning.
                returnValue = GetMessage(messageList, "Exception", "SqlException", ((SqlException)ex).Errors[0].Number);
            }
            else if (ex.GetType() == typeof(System.NullReferenceException))
            {
                returnValue = GetMessage(messageList, "Exception", "NullReferenceException");
            }
            else if (ex.GetType() == typeof(System.ArgumentOutOfRangeException))
            {
                returnValue = GetMessage(messageList, "Exception", "ArgumentOutOfRangeException");
            }
            else
            {
                // Unlisted exception types, like ApplicationException above, pass their own
                // Message text through unchanged.
                returnValue = ex.Message;
            }
            return returnValue;
        }

        /// <summary>
        /// Reads through the data access component's default connection, since no connection string
        /// name is given.
        /// </summary>
        static public List<sys_Messages> GetMessageList(string className, string messageName, int? messageNumber)
        {
            return GetMessageList(className, messageName, messageNumber, null);
        }

        /// <summary>
        /// Each filter is applied only when supplied, so passing null or empty for all three
        /// returns every row in sys_Messages. The strings are used as given, without the trimming
        /// GetMessage applies.
        /// </summary>
        static public List<sys_Messages> GetMessageList(string className, string messageName, int? messageNumber, string connectionStringName)
        {

            DataSet messageDataSet = null;

            StringBuilder sqlString = new StringBuilder();
            sqlString.Append(" select * from sys_Messages ");
            // The always-true condition lets each optional filter below be appended with a leading
            // " and" whatever filters came before it.
            sqlString.Append(" where 1 = 1");

            // Single quotes in the value are doubled, so a class name such as O'Neil is sent as
            // 'O''Neil' inside the SQL literal.
            if (string.IsNullOrEmpty(className) == false)
                sqlString.AppendFormat(" and className = '{0}' ", className.Replace("'", "''"));
            if (string.IsNullOrEmpty(messageName) == false)
                sqlString.AppendFormat(" and messageName = '{0}' ", messageName.Replace("'", "''"));
            // The number is formatted as an int, so it needs no quoting.
            if (messageNumber.HasValue)
                sqlString.AppendFormat(" and messageNumber = {0} ", messageNumber.Value);

            try
            {

                // Both null and empty connection string names select the overload without a name.
                if (string.IsNullOrEmpty(connectionStringName))
                    messageDataSet = AdDataAccessComponent.Select(sqlString.ToString());
                else
                {
                    messageDataSet = AdDataAccessComponent.Select(sqlString.ToString(), connectionStringName);
                }


            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                sqlString = null;
            }

            // Only the first table of the result set is converted, and the result is cast to
            // List<sys_Messages>.
            return (List<sys_Messages>)AdDataAccessComponent.ToListOfEntity(typeof(sys_Messages), messageDataSet.Tables[0]);

        }


    }

    /// <summary>
    /// One row of the sys_Messages table; GetMessage reads its ClassName, MessageName,
    /// MessageNumber and Message.
    /// </summary>
    public class sys_Messages
    {
        public sys_Messages()
        {
        }

        /// <summary>
        /// Assigns each argument to the matching field with no checks, so nulls are stored as
        /// given.
        /// </summary>
        public sys_Messages(int? messageid, string messagename, int? messagenumber, string classname, string message, int? createdby, DateTime? createdon, int? lastmodifiedby, DateTime? lastmodifiedon)
        {
            _MessageId = messageid;
            _MessageName = messagename;
            _MessageNumber = messagenumber;
            _ClassName = classname;
            _Message = message;
            _CreatedBy = createdby;
            _CreatedOn = createdon;
            _LastModifiedBy = lastmodifiedby;
            _LastModifiedOn = lastmodifiedon;
        }

        private int? _MessageId;
        /// <summary>
        /// Marked as the identity primary key and read-only, so the database, not this entity,
        /// supplies MessageId.
        /// </summary>
        [AdDbColumnInfo(DbType=DbType.Int32, ColumnDescription="", ColumnName="MessageId", ColumnOrdinal=0, ColumnSize=4, IsUnique=false, IsKey=false, AllowDbNull=false, IsIdentity=true, IsAutoIncrement=true, DataTypeName=null, DataType=typeof(int), IsPrimaryKey=true, HasDefaultValue=false, DefaultValue=null, IsReadOnly=true, IsForeignKey=false, FkColumnName=null, FkTableName=null, NumericPrecision=10, NumericScale=255, ProviderSpecificDataType=typeof(System.Data.SqlTypes.SqlInt32), CoreDbType="int")]
        public virtual int? MessageId
        {
            get { return _MessageId; }
            set { _MessageId = value; }
        }

        private string _MessageName;
        [AdDbColumnInfo(DbType=DbType.String, ColumnDescription="", ColumnName="MessageName", ColumnOrdinal=0, ColumnSize=100, IsUnique=false, IsKey=false, AllowDbNull=false, IsIdentity=false, IsAutoIncrement=false, DataTypeName=null, DataType=typeof(string), IsPrimaryKey=false, HasDefaultValue=false, DefaultValue=null, IsReadOnly=false, IsForeignKey=false, FkColumnName=null, FkTableName=null, NumericPrecision=255, NumericScale=255, ProviderSpecificDataType=typeof(System.Data.SqlTypes.SqlString), CoreDbType="varchar")]
        public virtual string MessageName
        {
            get { return _MessageName; }
            set { _MessageName = value; }
        }

        private int? _MessageNumber;
        /// <summary>
        /// AllowDbNull is true here, which is why rows without a number can exist; such rows only
        /// match lookups that give no number.
        /// </summary>
        [AdDbColumnInfo(DbType=DbType.Int32, ColumnDescription="", ColumnName="MessageNumber", ColumnOrdinal=0, ColumnSize=4, IsUnique=false, IsKey=false, AllowDbNull=true, IsIdentity=false, IsAutoIncrement=false, DataTypeName=null, DataType=typeof(int), IsPrimaryKey=false, HasDefaultValue=false, DefaultValue=null, IsReadOnly=false, IsForeignKey=false, FkColumnName=null, FkTableName=null, NumericPrecision=10, NumericScale=255, ProviderSpecificDataType=typeof(System.Data.SqlTypes.SqlInt32), CoreDbType="int")]
        public virtual int? MessageNumber
        {
            get { return _MessageNumber; }
            set { _MessageNumber = value; }
        }

        private string _ClassName;
        [AdDbColumnInfo(DbType=DbType.String, ColumnDescription="", ColumnName="ClassName", ColumnOrdinal=0, ColumnSize=100, IsUnique=false, IsKey=false, AllowDbNull=true, IsIdentity=false, IsAutoIncrement=false, DataTypeName=null, DataType=typeof(string), IsPrimaryKey=false, HasDefaultValue=false, DefaultValue=null, IsReadOnly=false, IsForeignKey=false, FkColumnName=null, FkTableName=null, NumericPrecision=255, NumericScale=255, ProviderSpecificDataType=typeof(System.Data.SqlTypes.SqlString), CoreDbType="varchar")]
        public virtual string ClassName
        {
            get { return _ClassName; }
            set { _ClassName = value; }
        }

        private string _Message;
        [AdDbColumnInfo(DbType=DbType.String, ColumnDescription="", ColumnName="Message", ColumnOrdinal=0, ColumnSize=4000, IsUnique=false, IsKey=false, AllowDbNull=false, IsIdentity=false, IsAutoIncrement=false, DataTypeName=null, DataType=typeof(string), IsPrimaryKey=false, HasDefaultValue=false, DefaultValue=null, IsReadOnly=false, IsForeignKey=false, FkColumnName=null, FkTableName=null, NumericPrecision=255, NumericScale=255, ProviderSpecificDataType=typeof(System.Data.SqlTypes.SqlString), CoreDbType="varchar")]
        public virtual string Message
        {
            get { return _Message; }
            set { _Message = value; }
        }

        private int? _CreatedBy;
        [AdDbColumnInfo(DbType=DbType.Int32, ColumnDescription="", ColumnName="CreatedBy", ColumnOrdinal=0, ColumnSize=4, IsUnique=false, IsKey=false, AllowDbNull=true, IsIdentity=false, IsAutoIncrement=false, DataTypeName=null, DataType=typeof(int), IsPrimaryKey=false, HasDefaultValue=false, DefaultValue=null, IsReadOnly=false, IsForeignKey=false, FkColumnName=null, FkTableName=null, NumericPrecision=10, NumericScale=255, ProviderSpecificDataType=typeof(System.Data.SqlTypes.SqlInt32), CoreDbType="int")]
        public virtual int? CreatedBy
        {
            get { return _CreatedBy; }
            set { _CreatedBy = value; }
        }

        private DateTime? _CreatedOn;
        [AdDbColumnInfo(DbType=DbType.DateTime, ColumnDescription="", ColumnName="CreatedOn", ColumnOrdinal=0, ColumnSize=8, IsUnique=false, IsKey=false, AllowDbNull=true, IsIdentity=false, IsAutoIncrement=false, DataTypeName=null, DataType=typeof(DateTime), IsPrimaryKey=false, HasDefaultValue=false, DefaultValue=null, IsReadOnly=false, IsForeignKey=false, FkColumnName=null, FkTableName=null, NumericPrecision=23, NumericScale=3, ProviderSpecificDataType=typeof(System.Data.SqlTypes.SqlDateTime), CoreDbType="datetime")]
        public virtual DateTime? CreatedOn
        {
            get { return _CreatedOn; }
            set { _CreatedOn = value; }
        }

        private int? _LastModifiedBy;
        [AdDbColumnInfo(DbType=DbType.Int32, ColumnDescription="", ColumnName="LastModifiedBy", ColumnOrdinal=0, ColumnSize=4, IsUnique=false, IsKey=false, AllowDbNull=true, IsIdentity=false, IsAutoIncrement=false, DataTypeName=null, DataType=typeof(int), IsPrimaryKey=false, HasDefaultValue=false, DefaultValue=null, IsReadOnly=false, IsForeignKey=false, FkColumnName=null, FkTableName=null, NumericPrecision=10, NumericScale=255, ProviderSpecificDataType=typeof(System.Data.SqlTypes.SqlInt32), CoreDbType="int")]
        public virtual int? LastModifiedBy
        {
            get { return _LastModifiedBy; }
            set { _LastModifiedBy = value; }
        }

        private DateTime? _LastModifiedOn;
        [AdDbColumnInfo(DbType=DbType.DateTime, ColumnDescription="", ColumnName="LastModifiedOn", ColumnOrdinal=0, ColumnSize=8, IsUnique=false, IsKey=false, AllowDbNull=true, IsIdentity=false, IsAutoIncrement=false, DataTypeName=null, DataType=typeof(DateTime), IsPrimaryKey=false, HasDefaultValue=false, DefaultValue=null, IsReadOnly=false, IsForeignKey=false, FkColumnName=null, FkTableName=null, NumericPrecision=23, NumericScale=3, ProviderSpecificDataType=typeof(System.Data.SqlTypes.SqlDateTime), CoreDbType="datetime")]
        public virtual DateTime? LastModifiedOn
        {
            get { return _LastModifiedOn; }
            set { _LastModifiedOn = value; }
        }
    }
}

namespace AdDataDrivenMessaging.My
{
    /// <summary>
    /// Settings class whose Default property returns one shared instance.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "9.0.0.0")]
    [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
    internal sealed class MySettings : global::System.Configuration.ApplicationSettingsBase
    {
        /// <summary>
        /// ApplicationSettingsBase.Synchronized wraps the instance for thread-safe access; it is
        /// created once, when the class is first used.
        /// </summary>
        private static MySettings defaultInstance = ((MySettings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new MySettings())));

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public MySettings()
        {
        }
        /// <summary>
        /// Every caller receives the same synchronized instance, so a setting changed through it is
        /// seen everywhere.
        /// </summary>
        public static MySettings Default
        {
            get
            {
                return defaultInstance;
            }
        }


    }
}
