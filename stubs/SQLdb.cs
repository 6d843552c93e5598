// Stand-in for the ObdaLin framework's Oracle access (ObdaLin.DBAccess.SQLdb), which can't be had: it runs on the
// SQLite database named by OBDALIN_DB and translates the Oracle forms that the application libraries use.
using System;
using System.Collections.Generic;
using System.Data;
using System.Text.RegularExpressions;
using Microsoft.Data.Sqlite;
using ObdaLin.Framework;

namespace ObdaLin.DBAccess
{
   public class SQLdb
   {
      public ExchData GetParam;
      public ExchData SendParam;
      SqliteConnection conn;
      SqliteTransaction tran;

      public SQLdb()
      {
         conn = new SqliteConnection(Environment.GetEnvironmentVariable("OBDALIN_DB") ?? "Data Source=mes.db");
         conn.Open();
      }

      public void BeginTran() { tran = conn.BeginTransaction(); }
      public void Commit() { tran.Commit(); }
      public void Rollback() { tran?.Rollback(); }
      public void Close() { conn.Close(); }

      public int ExecuteNonQuery(string sql) { return Command(sql).ExecuteNonQuery(); }
      public object ExecuteScalar(string sql) { return Command(sql).ExecuteScalar(); }

      public DataTable ExecuteQuery(string sql)
      {
         DataTable dt = new DataTable();
         using (SqliteDataReader reader = Command(sql).ExecuteReader())
         {
            for (int i = 0; i < reader.FieldCount; i++)
               dt.Columns.Add(reader.GetName(i), typeof(object));
            while (reader.Read())
            {
               object[] row = new object[reader.FieldCount];
               reader.GetValues(row);
               dt.Rows.Add(row);
            }
         }
         return dt;
      }

      SqliteCommand Command(string sql)
      {
         SqliteCommand cmd = conn.CreateCommand();
         cmd.Transaction = tran;
         cmd.CommandText = Translate(sql);
         return cmd;
      }

      /// <summary>
      /// Only these Oracle forms are rewritten for SQLite. to_char must use exactly the
      /// 'yyyy/mm/dd' mask with no spaces, and the (+) rewrite needs a single from list of
      /// comma-separated tables followed by a where clause. Any other Oracle text is passed to
      /// SQLite as written.
      /// </summary>
      static string Translate(string sql)
      {
         RegexOptions ic = RegexOptions.IgnoreCase | RegexOptions.Singleline;
         sql = Regex.Replace(sql, @"to_char\((\w+),'yyyy/mm/dd'\)", "strftime('%Y/%m/%d',$1)", ic);
         sql = Regex.Replace(sql, @"\bsysdate\b", "datetime('now','localtime')", ic);
         sql = Regex.Replace(sql, @"\s+from\s+dual\b", "", ic);
         if (!sql.Contains("(+)"))
            return sql;
         Match m = Regex.Match(sql, @"^(.*?\bfrom\s)(.*?)\swhere\s(.*?)(\sorder\s+by\s.*)?$", ic);
         if (!m.Success)
            return sql;
         //a.x = t.col(+) 之條件改為 t 之 LEFT JOIN
         Dictionary<string, string> on = new Dictionary<string, string>();
         List<string> where = new List<string>();
         foreach (string cond in Regex.Split(m.Groups[3].Value.Trim(), @"\s+and\s+", ic))
         {
            Match outer = Regex.Match(cond, @"(\w+)\.\w+\s*\(\+\)");
            if (outer.Success)
               on[outer.Groups[1].Value] = cond.Replace("(+)", "");
            else
               where.Add(cond);
         }
         string[] tables = m.Groups[2].Value.Split(',');
         string from = tables[0].Trim();
         for (int i = 1; i < tables.Length; i++)
         {
            string table = tables[i].Trim();
            string alias = table.Substring(table.LastIndexOf(' ') + 1);
            from += on.ContainsKey(alias) ? " left join " + table + " on " + on[alias] : " join " + table;
         }
         return m.Groups[1].Value + from + (where.Count > 0 ? " where " + string.Join(" and ", where) : "") + m.Groups[4].Value;
      }
   }
}
