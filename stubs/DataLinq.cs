// Stand-in for LINQ to SQL over the phone's local database (System.Data.Linq): the rows live in one
// XML file in the app's isolated storage, named by the connection string's "isostore:/" path. A
// context reads them when it is opened, queries run as LINQ to Objects over them, and SubmitChanges
// applies its inserts and deletes to the file's current rows under a lock.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data.Linq.Mapping;
using System.IO;
using System.IO.IsolatedStorage;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Xml.Linq;

namespace System.Data.Linq.Mapping
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class TableAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
    public sealed class ColumnAttribute : Attribute
    {
        public bool IsPrimaryKey { get; set; }
    }
}

namespace System.Data.Linq
{
    internal interface ITable
    {
        void Load(XElement database);
        void Apply(XElement database);
    }

    public class DataContext : IDisposable
    {
        private static readonly object fileLock = new object();
        private readonly string fileName;
        private readonly List<ITable> tables = new List<ITable>();

        public DataContext(string connection)
        {
            fileName = connection.Substring(connection.IndexOf("isostore:/", StringComparison.Ordinal) + "isostore:/".Length);
            foreach (var field in GetType().GetFields(BindingFlags.Public | BindingFlags.Instance)
                .Where(f => f.FieldType.IsGenericType && f.FieldType.GetGenericTypeDefinition() == typeof(Table<>)))
            {
                var table = (ITable)Activator.CreateInstance(field.FieldType, true);
                field.SetValue(this, table);
                tables.Add(table);
            }
            var database = Read();
            foreach (var table in tables)
            {
                table.Load(database);
            }
        }

        public bool DatabaseExists()
        {
            using (var store = IsolatedStorageFile.GetUserStoreForApplication())
            {
                return store.FileExists(fileName);
            }
        }

        /// <summary>
        /// Here an existing file is overwritten with an empty database, where LINQ to SQL throws
        /// because the database already exists.
        /// </summary>
        public void CreateDatabase()
        {
            lock (fileLock)
            {
                Write(new XElement("Database"));
            }
        }

        /// <summary>
        /// Only inserts and deletes are written here; LINQ to SQL also tracks the rows it loaded
        /// and saves changed properties, but an edited row stays as it was in the file.
        /// </summary>
        public void SubmitChanges()
        {
            lock (fileLock)
            {
                var database = Read();
                foreach (var table in tables)
                {
                    table.Apply(database);
                }
                Write(database);
            }
        }

        /// <summary>
        /// Does nothing here; LINQ to SQL releases the context's connection.
        /// </summary>
        public void Dispose()
        {
        }

        private XElement Read()
        {
            lock (fileLock)
            {
                using (var store = IsolatedStorageFile.GetUserStoreForApplication())
                {
                    if (!store.FileExists(fileName))
                    {
                        return new XElement("Database");
                    }
                    using (var stream = store.OpenFile(fileName, FileMode.Open, FileAccess.Read))
                    {
                        return XElement.Load(stream);
                    }
                }
            }
        }

        private void Write(XElement database)
        {
            using (var store = IsolatedStorageFile.GetUserStoreForApplication())
            using (var stream = store.OpenFile(fileName, FileMode.Create, FileAccess.Write))
            {
                database.Save(stream);
            }
        }
    }

    /// <summary>The rows of one mapped class; each row is an element named after the class, its columns attributes.</summary>
    public sealed class Table<TEntity> : IQueryable<TEntity>, ITable where TEntity : class, new()
    {
        private static readonly PropertyInfo[] columns = typeof(TEntity).GetProperties()
            .Where(p => p.IsDefined(typeof(ColumnAttribute))).ToArray();
        private static readonly PropertyInfo key = columns.Single(p => p.GetCustomAttribute<ColumnAttribute>().IsPrimaryKey);
        private readonly List<TEntity> rows = new List<TEntity>();
        private readonly List<TEntity> inserts = new List<TEntity>();
        private readonly List<TEntity> deletes = new List<TEntity>();

        private Table()
        {
        }

        /// <summary>
        /// No key check here: a duplicate Id becomes a second row, where LINQ to SQL fails the
        /// submit with a duplicate key error.
        /// </summary>
        public void InsertOnSubmit(TEntity entity)
        {
            inserts.Add(entity);
        }

        /// <summary>
        /// Here rows are later matched by key alone, so an entity this context never loaded is
        /// deleted too; LINQ to SQL throws for an entity not attached to the context.
        /// </summary>
        public void DeleteAllOnSubmit(IEnumerable<TEntity> entities)
        {
            deletes.AddRange(entities);
        }

        void ITable.Load(XElement database)
        {
            foreach (var element in database.Elements(typeof(TEntity).Name))
            {
                var entity = new TEntity();
                foreach (var column in columns)
                {
                    var attribute = element.Attribute(column.Name);
                    if (attribute != null)
                    {
                        column.SetValue(entity, TypeDescriptor.GetConverter(column.PropertyType).ConvertFromInvariantString(attribute.Value));
                    }
                }
                rows.Add(entity);
            }
        }

        void ITable.Apply(XElement database)
        {
            foreach (var entity in deletes)
            {
                var id = Text(key, entity);
                database.Elements(typeof(TEntity).Name).Where(e => (string)e.Attribute(key.Name) == id).Remove();
                rows.Remove(entity);
            }
            foreach (var entity in inserts)
            {
                database.Add(new XElement(typeof(TEntity).Name, columns
                    .Where(c => c.GetValue(entity) != null)
                    .Select(c => new XAttribute(c.Name, Text(c, entity)))));
                rows.Add(entity);
            }
            deletes.Clear();
            inserts.Clear();
        }

        private static string Text(PropertyInfo column, TEntity entity)
        {
            return TypeDescriptor.GetConverter(column.PropertyType).ConvertToInvariantString(column.GetValue(entity));
        }

        public Type ElementType { get { return typeof(TEntity); } }
        public Expression Expression { get { return rows.AsQueryable().Expression; } }
        public IQueryProvider Provider { get { return rows.AsQueryable().Provider; } }
        public IEnumerator<TEntity> GetEnumerator() { return rows.GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }
}
