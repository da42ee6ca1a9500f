using System;
using System.Collections;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Data.Common;
using System.Reflection;

namespace AdSqlDataAccessLib
{
    public class AdDataAccessComponent
    {
        /// <summary>
        /// The connectionStrings entry of the program's config file that Select uses when no name is given.
        /// </summary>
        public const string DefaultConnectionName = "DefaultConnection";

        /// <summary>
        /// Runs the query over the default connection.
        /// </summary>
        static public DataSet Select(string query)
        {
            return Select(query, DefaultConnectionName);
        }

        /// <summary>
        /// Runs the query over the named connectionStrings entry, opened through the provider
        /// factory that its providerName registers, and returns the rows it selects.
        /// </summary>
        static public DataSet Select(string query, string connectionStringName)
        {
            ConnectionStringSettings settings = ConfigurationManager.ConnectionStrings[connectionStringName];
            DbProviderFactory factory = DbProviderFactories.GetFactory(settings.ProviderName);
            DataSet dataSet = new DataSet();

            using (DbConnection connection = factory.CreateConnection())
            {
                connection.ConnectionString = settings.ConnectionString;
                DbCommand command = connection.CreateCommand();
                command.CommandText = query;
                DbDataAdapter adapter = factory.CreateDataAdapter();
                adapter.SelectCommand = command;
                adapter.Fill(dataSet);
            }
            return dataSet;
        }

        /// <summary>
        /// Makes a List of the entity type with one entity a row: each property that carries
        /// AdDbColumnInfo is set from the column of its ColumnName, and DBNull leaves it null.
        /// </summary>
        static public IList ToListOfEntity(Type entityType, DataTable table)
        {
            IList list = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(entityType));
            Dictionary<PropertyInfo, string> columnNames = new Dictionary<PropertyInfo, string>();

            foreach (PropertyInfo property in entityType.GetProperties())
            {
                AdDbColumnInfoAttribute columnInfo = (AdDbColumnInfoAttribute)Attribute.GetCustomAttribute(property, typeof(AdDbColumnInfoAttribute));
                if (columnInfo != null)
                    columnNames.Add(property, columnInfo.ColumnName);
            }

            foreach (DataRow row in table.Rows)
            {
                object entity = Activator.CreateInstance(entityType);
                foreach (KeyValuePair<PropertyInfo, string> column in columnNames)
                {
                    object value = row[column.Value];
                    if (value != DBNull.Value)
                        column.Key.SetValue(entity, value);
                }
                list.Add(entity);
            }
            return list;
        }
    }
}
