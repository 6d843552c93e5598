// Stand-in for the ObdaLin application server's numbering service (ObdaLin.APSYS.AppServer), which can't be had.
using System;
using System.Text.RegularExpressions;
using ObdaLin.DBAccess;

namespace ObdaLin.APSYS
{
   public class AppServer
   {
      public static string AutoNOA(SQLdb db, string date, string code, string kind, string table, string field, string cond)
      {
         string prefix = code + kind + Regex.Replace(date, @"\D", "");
         string sql = "select max(" + field + ") from " + table + " where " + field + " like '" + prefix + "____'";
         if (cond != "")
            sql += " and " + cond;
         object last = db.ExecuteScalar(sql);
         int serial = last is string s ? int.Parse(s.Substring(prefix.Length)) + 1 : 1;
         return prefix + serial.ToString("0000");
      }
   }
}
