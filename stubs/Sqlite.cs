// Small working replacement for the SQLite wrapper plugin (SqliteDatabase, DataTable, DataRow), on
// Microsoft.Data.Sqlite. Global namespace, so that these types win over System.Data's.
using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.Data.Sqlite;
using UnityEngine;

/// <summary>
/// The game's database: the file Application.persistentDataPath/name. When it is missing it is made by
/// running the script StreamingAssets/name + ".sql", as the plugin copied its shipped database on first use.
/// A connection is opened per call, without pooling, so the file is never held open between calls.
/// </summary>
public class SqliteDatabase
{
    private readonly string connectionString;

    private readonly string path;

    public SqliteDatabase(string dbName)
    {
        path = Path.Combine(Application.persistentDataPath, dbName);
        connectionString = new SqliteConnectionStringBuilder { DataSource = path, Pooling = false }.ToString();
        if (!File.Exists(path))
        {
            CreateFromScript(Path.Combine(Application.streamingAssetsPath, dbName + ".sql"));
        }
    }

    private void CreateFromScript(string scriptPath)
    {
        if (!File.Exists(scriptPath))
        {
            throw new FileNotFoundException("Database script not found", scriptPath);
        }
        Directory.CreateDirectory(Path.GetDirectoryName(path));
        // Built under a temporary name and moved in place, so a failed script leaves no half database.
        string temporary = path + ".new";
        File.Delete(temporary);
        string temporaryConnection = new SqliteConnectionStringBuilder { DataSource = temporary, Pooling = false }.ToString();
        using (SqliteConnection connection = new SqliteConnection(temporaryConnection))
        {
            connection.Open();
            using (SqliteCommand command = connection.CreateCommand())
            {
                command.CommandText = File.ReadAllText(scriptPath);
                command.ExecuteNonQuery();
            }
        }
        File.Move(temporary, path, true);
    }

    /// <summary>Runs the statement and returns the rows it gives (none for an INSERT or UPDATE).</summary>
    public DataTable ExecuteQuery(string query)
    {
        DataTable table = new DataTable();
        using (SqliteConnection connection = new SqliteConnection(connectionString))
        {
            connection.Open();
            using (SqliteCommand command = CreateCommand(connection, query, null))
            using (SqliteDataReader reader = command.ExecuteReader())
            {
                do
                {
                    while (reader.Read())
                    {
                        DataRow row = new DataRow();
                        for (int i = 0; i < reader.FieldCount; i++)
                        {
                            row[reader.GetName(i)] = ToValue(reader.GetValue(i));
                        }
                        table.Rows.Add(row);
                    }
                }
                while (reader.NextResult());
            }
        }
        return table;
    }

    public void ExecuteNonQuery(string query)
    {
        ExecuteNonQuery(query, null);
    }

    /// <summary>
    /// As ExecuteNonQuery(query), with values bound to named parameters (e.g. "@id" in the query, key "@id").
    /// </summary>
    public void ExecuteNonQuery(string query, IDictionary<string, object> parameters)
    {
        using (SqliteConnection connection = new SqliteConnection(connectionString))
        {
            connection.Open();
            using (SqliteCommand command = CreateCommand(connection, query, parameters))
            {
                command.ExecuteNonQuery();
            }
        }
    }

    private static SqliteCommand CreateCommand(SqliteConnection connection, string query, IDictionary<string, object> parameters)
    {
        SqliteCommand command = connection.CreateCommand();
        command.CommandText = query;
        if (parameters != null)
        {
            foreach (KeyValuePair<string, object> parameter in parameters)
            {
                command.Parameters.AddWithValue(parameter.Key, parameter.Value ?? DBNull.Value);
            }
        }
        return command;
    }

    // INTEGER as int (long when it does not fit), REAL as double, TEXT as string, NULL as null.
    private static object ToValue(object value)
    {
        if (value == null || value is DBNull)
        {
            return null;
        }
        if (value is long)
        {
            long whole = (long)value;
            if (whole >= int.MinValue && whole <= int.MaxValue)
            {
                return (int)whole;
            }
        }
        return value;
    }
}

/// <summary>The rows of a query.</summary>
public class DataTable
{
    private readonly List<DataRow> rows = new List<DataRow>();

    public List<DataRow> Rows
    {
        get { return rows; }
    }
}

/// <summary>One row: values by column name (case-sensitive); a missing column gives null.</summary>
public class DataRow
{
    private readonly Dictionary<string, object> values = new Dictionary<string, object>();

    public object this[string column]
    {
        get
        {
            object value;
            return column != null && values.TryGetValue(column, out value) ? value : null;
        }
        internal set { values[column] = value; }
    }
}
