/*
 * Wraps one open SQLite connection and at most one active transaction, and gives callers typed
 * helpers for running parameterised statements on it. Every query helper builds a command on the
 * shared connection, binds its arguments through SetDbCmdParameter and runs it through
 * OptionalTransactionExecuteReader or OptionalTransactionExecuteNonQuery, so the command joins the
 * current transaction whenever one is open. Metadata for a Guid is split into two longs by the
 * Guid helper and stored as rows in four tables, one each for int, string, double and blob values.
 * AddMetadataEntry and GetMetadataEntries refill the same m_ObjectList for each call, and Dispose
 * rolls back any transaction still open before closing the connection.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Text.RegularExpressions;
using System.Data.Common;
using System.Diagnostics;
using BellaVia.Data;
using BellaVia.Storage.Properties;
using BellaVia.Storage.Utilities;
using Common.Logging;

namespace BellaVia.Storage
{
  public class DatabaseCommon : IDisposable
  {
    /// <summary>
    /// Row count GetFirstValueFor reports for a single hit, and the count GetVersion requires.
    /// </summary>
    private const long c_ExpectedNumberOfEntries = 1;
    private const long c_NoEntries = 0;
    private DbConnection m_Connection;
    private DbTransaction m_Transaction;
    private bool m_AlreadyDisposed;
    private readonly IGuidHelper m_GuidHelper;
    private readonly IMetadataFactory m_MetadataFactory;
    /// <summary>
    /// Scratch argument list reused by the metadata helpers; each use clears and refills it before
    /// handing it to a single statement.
    /// </summary>
    private readonly List<KeyValuePair<string, object>> m_ObjectList = new List<KeyValuePair<string, object>>();

    public DatabaseCommon(string dbFile, IGuidHelper guidHelper, IMetadataFactory metadataFactory)
    {
      m_GuidHelper = guidHelper;
      m_MetadataFactory = metadataFactory;
      // The connection is opened at once, so every other member assumes an open connection until
      // Dispose.
      m_Connection = new global::System.Data.SQLite.SQLiteConnection();
      m_Connection.ConnectionString = "Data Source=\"" + dbFile + "\"";
      m_Connection.Open();
    }

    ~DatabaseCommon()
    {
      Dispose(false);
    }

    protected virtual void Dispose(bool isDisposing)
    {
      if (m_AlreadyDisposed)
      {
        return;
      }
      // Only an explicit Dispose touches the transaction and connection; the finalizer path just
      // marks the instance disposed.
      if (isDisposing)
      {
        if (m_Transaction != null)
        {
          // A transaction still open at Dispose is rolled back, never committed.
          m_Transaction.Rollback();
          m_Transaction.Dispose();
          m_Transaction = null;
        }
        if (m_Connection != null)
        {
          m_Connection.Close();
          m_Connection.Dispose();
          m_Connection = null;
        }
      }
      m_AlreadyDisposed = true;
    }

    public void Dispose()
    {
      Dispose(true);
      GC.SuppressFinalize(this);
    }

    public DbCommand CreateCommand()
    {
      // The command is not tied to the transaction; the Optional* execute methods attach it when
      // they run it.
      return m_Connection.CreateCommand();
    }

    public void StartTransaction()
    {
      // Only one transaction can be open at a time; Commit or Rollback must clear it before
      // another can start.
      if (m_Transaction != null)
      {
        throw new InvalidOperationException(Resources.ResIDb_StartFailedTransactionAlreadyActive);
      }
      m_Transaction = m_Connection.BeginTransaction();
    }

    public void CommitTransaction()
    {
      if (m_Transaction == null)
      {
        throw new InvalidOperationException(Resources.ResIDb_CommitFailedNoTransaction);
      }
      m_Transaction.Commit();
      m_Transaction.Dispose();
      // Clearing the field lets StartTransaction begin a new transaction and makes
      // HasOpenTransaction return false.
      m_Transaction = null;
    }

    public void RollbackTransaction()
    {
      if (m_Transaction == null)
      {
        throw new InvalidOperationException(Resources.ResIDb_RollbackFailedNoTransaction);
      }
      m_Transaction.Rollback();
      m_Transaction.Dispose();
      m_Transaction = null;
    }

    public bool HasOpenTransaction()
    {
      return m_Transaction != null;
    }

    public int GetProjectDbVersion()
    {
      return GetVersion(SProjectDatabaseStrings.SelectDbVersionStatement);
    }

    public int GetSingleDbVersion()
    {
      return GetVersion(DatabaseStrings.SelectDbVersionStatement);
    }

    public int GetVersion(string statement)
    {
      List<KeyValuePair<string, object>> arguments = new List<KeyValuePair<string, object>>();
      arguments.Clear();
      int numEntries = 0;
      long result = GetFirstValueFor(ref numEntries, statement, arguments);
      // GetFirstValueFor reports 0, 1 or 2 rows, so both an empty result and several version rows
      // raise this exception.
      if (numEntries != c_ExpectedNumberOfEntries)
      {
        throw new Exception(string.Format(Resources.ResIDb_VersionNotUnique, numEntries));
      }
      // The version is read as a long and narrowed to int.
      return (int)result;
    }

    public IDataReader OptionalTransactionExecuteReader(DbCommand cmd)
    {
      // With no open transaction the command runs on the bare connection, so each statement
      // commits on its own.
      if (m_Transaction != null)
      {
        SetTransactionForCommand(cmd);
        return cmd.ExecuteReader();
      }
      else // Transaction == null
      {
        return cmd.ExecuteReader();
      }
    }

    public int OptionalTransactionExecuteNonQuery(DbCommand cmd)
    {
      if (m_Transaction != null)
      {
        SetTransactionForCommand(cmd);
        return cmd.ExecuteNonQuery();
      }
      else // Transaction == null
      {
        return cmd.ExecuteNonQuery();
      }
    }

    public static void SetDbCmdParameter(List<KeyValuePair<string, object>> arguments, DbCommand cmd)
    {
      foreach (KeyValuePair<string, object> item in arguments)
      {
        // The provider matches names case-sensitively, so the value is bound under each spelling
        // that the statement uses for this name.
        var spellings = new List<string>();
        // The pattern is the escaped key followed by a word boundary, so key "@GuidA" matches
        // "@guida" and "@GuidA" but not the start of "@GuidAB"; each distinct spelling found is
        // kept once.
        foreach (Match m in Regex.Matches(cmd.CommandText ?? string.Empty, Regex.Escape(item.Key) + @"\b", RegexOptions.IgnoreCase))
        {
          if (!spellings.Contains(m.Value))
          {
            spellings.Add(m.Value);
          }
        }
        if (spellings.Count == 0)
        {
          // When the statement never uses the name, it is still bound once under the key as given.
          spellings.Add(item.Key);
        }
        foreach (string name in spellings)
        {
          DbParameter param = cmd.CreateParameter();
          param.Value = item.Value;
          param.ParameterName = name;
          cmd.Parameters.Add(param);
        }
      }
    }

    public int InsertNewData(string statement, List<KeyValuePair<string, object>> values)
    {
      using (DbCommand cmd = m_Connection.CreateCommand())
      {
        cmd.CommandText = statement;
        SetDbCmdParameter(values, cmd);
        // Returns the affected row count reported by ExecuteNonQuery.
        return OptionalTransactionExecuteNonQuery(cmd);
      }
    }

    /// <summary>
    /// Returns the first column of the first row as a long, or 0 when there are no rows; numEntries
    /// is set to 0, 1, or 2 when more than one row exists, since reading stops after the second
    /// row.
    /// </summary>
    public long GetFirstValueFor(ref int numEntries, string statement, List<KeyValuePair<string, object>> arguments)
    {
      long result = c_NoEntries;
      using (DbCommand cmd = m_Connection.CreateCommand())
      {
        cmd.CommandText = statement;
        SetDbCmdParameter(arguments, cmd);
        using (IDataReader reader = OptionalTransactionExecuteReader(cmd))
        {
          if (reader.Read())
          {
            // The cast needs the provider to return a boxed long for this column.
            result = (long)reader[0];
            numEntries = (int)c_ExpectedNumberOfEntries;
            if (reader.Read())
            {
              ++numEntries;
            }
          }
          else // Not read
          {
            numEntries = (int)c_NoEntries;
          }
        }
      }
      return result;
    }

    public delegate T ConvertDel<T>(object obj);

    /// <summary>
    /// Collects the first column of every row, passing each raw value through converter; an empty
    /// result gives an empty list.
    /// </summary>
    public List<T> ListTableColumn<T>(string statement, List<KeyValuePair<string, object>> arguments, ConvertDel<T> converter)
    {
      List<T> result = new List<T>();
      using (DbCommand cmd = m_Connection.CreateCommand())
      {
        cmd.CommandText = statement;
        SetDbCmdParameter(arguments, cmd);
        using (IDataReader reader = OptionalTransactionExecuteReader(cmd))
        {
          while (reader.Read())
          {
            result.Add(converter(reader[0]));
          }
        }
      }
      return result;
    }

    public List<Guid> ListGuids(string statement, List<KeyValuePair<string, object>> arguments, ILog performanceLogger, string logDescription)
    {
      List<Guid> result = new List<Guid>();
      Stopwatch sw = null;
      // The stopwatch is created only when debug logging is on, so timing costs nothing otherwise;
      // performanceLogger must not be null.
      if (performanceLogger.IsDebugEnabled)
      {
        sw = new Stopwatch();
        sw.Start();
      }
      using (DbCommand cmd = m_Connection.CreateCommand())
      {
        cmd.CommandText = statement;
        SetDbCmdParameter(arguments, cmd);
        using (IDataReader reader = OptionalTransactionExecuteReader(cmd))
        {
          if (performanceLogger.IsDebugEnabled)
          {
            // This first figure covers running the statement and opening the reader; the watch is
            // then restarted so the second figure covers only reading rows.
            performanceLogger.Debug(string.Format(Resources.ResIDb_QueryListPerformance,
              sw.ElapsedMilliseconds, statement, logDescription));
            sw.Reset();
            sw.Start();
          }
          while (reader.Read())
          {
            // Each row must carry the two long halves of a Guid in columns 0 and 1, which the
            // helper joins back into one Guid.
            long partA = (long)reader[0];
            long partB = (long)reader[1];
            Guid guid = m_GuidHelper.IntToGuid(partA, partB);
            result.Add(guid);
          }
          if (performanceLogger.IsDebugEnabled)
          {
            performanceLogger.Debug(string.Format(Resources.ResIDb_ReadListPerformance,
              sw.ElapsedMilliseconds, result.Count, logDescription));
            sw.Stop();
          }
        }
      }
      return result;
    }

    /// <summary>
    /// Binds the two Guid halves, the metadata id and the value under the shared parameter names,
    /// then inserts one row with the given statement.
    /// </summary>
    private void AddMetadataEntry<T>(string statement, long guidA, long guidB, long metadataId, T value)
    {
      m_ObjectList.Clear();
      m_ObjectList.Add(new KeyValuePair<string, object>(DatabaseCommonStrings.ParameterNameGuidA, guidA));
      m_ObjectList.Add(new KeyValuePair<string, object>(DatabaseCommonStrings.ParameterNameGuidB, guidB));
      m_ObjectList.Add(new KeyValuePair<string, object>(DatabaseCommonStrings.ParameterNameMetaId, metadataId));
      m_ObjectList.Add(new KeyValuePair<string, object>(DatabaseCommonStrings.ParameterNameValue, value));
      InsertNewData(statement, m_ObjectList);
    }

    private void AddMetadataEntries<T>(long guidA, long guidB, IDictionary<long, T> entries, string statement)
    {
      // A null dictionary for a value type adds nothing; every other entry becomes one insert.
      if (entries != null)
      {
        foreach (KeyValuePair<long, T> entry in entries)
        {
          long metadataId = entry.Key;
          AddMetadataEntry<T>(statement, guidA, guidB, metadataId, entry.Value);
        }
      }
    }

    public void AddMetadata(Guid guid, IMetadata metadata)
    {
      // Null metadata writes nothing; otherwise the four typed dictionaries go to their own
      // tables, one insert per entry.
      if (metadata != null)
      {
        long partA, partB;
        // The Guid is split into the same two longs that ListGuids joins back together.
        m_GuidHelper.GuidToInt(out partA, out partB, guid);
        AddMetadataEntries(partA, partB, metadata.IntEntries, DatabaseCommonStrings.InsertMetadataIntStatement);
        AddMetadataEntries(partA, partB, metadata.StringEntries, DatabaseCommonStrings.InsertMetadataStringStatement);
        AddMetadataEntries(partA, partB, metadata.DoubleEntries, DatabaseCommonStrings.InsertMetadataDoubleStatement);
        AddMetadataEntries(partA, partB, metadata.BlobEntries, DatabaseCommonStrings.InsertMetadataBlobStatement);
      }
    }

    private IDictionary<long, T> ListMetadata<T>(string statement, List<KeyValuePair<string, object>> arguments)
    {
      // Maps column 0, the metadata id, to column 1 cast to T; a repeated id in the result throws
      // on Add.
      IDictionary<long, T> result = new Dictionary<long, T>();
      using (DbCommand cmd = m_Connection.CreateCommand())
      {
        cmd.CommandText = statement;
        SetDbCmdParameter(arguments, cmd);
        using (IDataReader reader = OptionalTransactionExecuteReader(cmd))
        {
          while (reader.Read())
          {
            long key = (long)reader[0];
            T val = (T)reader[1];
            result.Add(new KeyValuePair<long, T>(key, val));
          }
        }
      }
      return result;
    }

    private IDictionary<long, T> GetMetadataEntries<T>(long guidA, long guidB, string statement)
    {
      // Only the two Guid halves are bound, so the statement selects every entry of its type for
      // that Guid.
      m_ObjectList.Clear();
      m_ObjectList.Add(new KeyValuePair<string, object>(DatabaseCommonStrings.ParameterNameGuidA, guidA));
      m_ObjectList.Add(new KeyValuePair<string, object>(DatabaseCommonStrings.ParameterNameGuidB, guidB));
      return ListMetadata<T>(statement, m_ObjectList);
    }

    public IMetadata GetMetadata(Guid guid)
    {
      long partA, partB;
      m_GuidHelper.GuidToInt(out partA, out partB, guid);
      // Runs four separate queries, one per value type, and passes all four dictionaries to the
      // factory; a Guid with no rows yields four empty dictionaries.
      IDictionary<long, int> intEntries = GetMetadataEntries<int>(partA, partB, DatabaseCommonStrings.SelectMetadataIntForGuidStatement);
      IDictionary<long, string> stringEntries = GetMetadataEntries<string>(partA, partB, DatabaseCommonStrings.SelectMetadataStringForGuidStatement);
      IDictionary<long, double> doubleEntries = GetMetadataEntries<double>(partA, partB, DatabaseCommonStrings.SelectMetadataDoubleForGuidStatement);
      IDictionary<long, byte[]> blobEntries = GetMetadataEntries<byte[]>(partA, partB, DatabaseCommonStrings.SelectMetadataBlobForGuidStatement);
      return m_MetadataFactory.Create(intEntries, stringEntries, doubleEntries, blobEntries);
    }

    public void ShrinkDatabase()
    {
      using (DbCommand cmd = m_Connection.CreateCommand())
      {
        // Runs the vacuum statement with no parameters, joining the open transaction when there is
        // one.
        cmd.CommandText = DatabaseCommonStrings.VacuumStatement;
        OptionalTransactionExecuteNonQuery(cmd);
      }
    }

    private void SetTransactionForCommand(DbCommand cmd)
    {
      cmd.Transaction = m_Transaction;
      // CommandTimeout is in seconds and is set only on commands that join a transaction.
      cmd.CommandTimeout = 50;
    }

  }
}
