/*
 * Declares an attribute that records, on one entity property, the facts of the table column it
 * maps to: its name and description, its types, size, ordinal and precision, whether it is a key,
 * identity or foreign key, whether it allows nulls and its default value.
 */
using System;
using System.Data;

namespace AdSqlDataAccessLib
{
    /// <summary>
    /// Describes the table column that an entity property maps; ToListOfEntity reads ColumnName.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class AdDbColumnInfoAttribute : Attribute
    {
        /// <summary>
        /// Every property is a plain settable value with no checks, so each one is set by name
        /// where the attribute is applied and keeps its type's default otherwise.
        /// </summary>
        public DbType DbType { get; set; }
        public string ColumnDescription { get; set; }
        public string ColumnName { get; set; }
        public int ColumnOrdinal { get; set; }
        public int ColumnSize { get; set; }
        public bool IsUnique { get; set; }
        public bool IsKey { get; set; }
        public bool AllowDbNull { get; set; }
        public bool IsIdentity { get; set; }
        public bool IsAutoIncrement { get; set; }
        public string DataTypeName { get; set; }
        public Type DataType { get; set; }
        public bool IsPrimaryKey { get; set; }
        public bool HasDefaultValue { get; set; }
        public object DefaultValue { get; set; }
        public bool IsReadOnly { get; set; }
        public bool IsForeignKey { get; set; }
        public string FkColumnName { get; set; }
        public string FkTableName { get; set; }
        public int NumericPrecision { get; set; }
        public int NumericScale { get; set; }
        public Type ProviderSpecificDataType { get; set; }
        public string CoreDbType { get; set; }
    }
}
