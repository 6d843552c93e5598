/*
 * Each test builds a fresh SQLite file from schema.sql plus its own seed rows and points
 * OBDALIN_DB at that file. It then calls TranMT20 through the example's request builder and reads
 * the written tables back as comma-joined text. The tests cover how sheets and card numbers are
 * laid out, how the count type and the four range bounds choose lines, and that a failing run
 * reports ErrMsg while leaving the earlier sheet in place.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.Data.Sqlite;
using ObdaLin.Framework;
using Xunit;

namespace ObdaLin.AppLib.APMT0A.Tests
{
   public class TranMT20Tests
   {
      const string Bins = "insert into mespb11h values ('B1','1'),('B3','3');insert into mespb17h values ('A1','W1'),('A2','W2');";
      /// <summary>
      /// Each of E1, E2 and E3 has Y in a different flag column. E2 has two mesmt00d1 rows, and E9
      /// sits under X9/B9, which no Bins row names.
      /// </summary>
      const string Sample = Bins + "insert into mesel00h values ('E1','Y','N','N'),('E2','N','Y','N'),('E3','N','N','Y');" +
         "insert into mesmt00d1 values ('A1','E1','L','B1',5,0),('A1','E2','L','B1',7.5,0),('A2','E3','L','B1',3,0),('A2','E2','L','B3',1,0),('X9','E9','L','B9',2,0);";
      /// <summary>
      /// This is one earlier sheet for 202612. The annual test expects it to be gone after a
      /// successful run, and the failure test expects it to be kept.
      /// </summary>
      const string Earlier = "insert into mesmt20h (mt_list, mt_ym) values ('OLD','202612');insert into mesmt20d1 (guid, mt_list, mt_ym) values ('g','OLD','202612');";
      SqliteConnection db;

      void Fill(string sql)
      {
         // A new file for each call keeps the tests from sharing data.
         string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".db");
         // This is set before Run, so the SQLdb opened inside TranMT20 reads and writes this same
         // file.
         Environment.SetEnvironmentVariable("OBDALIN_DB", "Data Source=" + file);
         db = new SqliteConnection("Data Source=" + file);
         db.Open();
         Query(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "schema.sql")) + sql);
      }

      string Query(string sql)
      {
         SqliteCommand cmd = db.CreateCommand();
         cmd.CommandText = sql;
         List<string> rows = new List<string>();
         using (SqliteDataReader reader = cmd.ExecuteReader())
            while (reader.Read())
               rows.Add(reader.GetValue(0).ToString());
         // An empty result gives "", which is what the theory cases expect when no line is chosen.
         return string.Join(",", rows);
      }

      static ExchData Run(params string[] values)
      {
         // Values fill w_sort, w_ym, mt_codel, mt_codeh, el_nol and el_noh in that order, and any
         // that are missing are sent as "".
         return new AppProxy().TranMT20(ObdaLin.Example.Program.Request(values));
      }

      [Fact]
      public void AnnualCountWritesSheetsOfTwentyLinesPerWarehouse()
      {
         // The loop adds E10 to E34, with 23 under A1 and 2 under A2. Neither N1 nor E10's second
         // row on B3 appears among the 25 expected lines.
         string sql = Bins + Earlier + "insert into mesel00h values ('N1','N','Y','Y');insert into mesmt00d1 values ('A1','N1','L','B1',1,0),('A1','E10','L','B3',1,0);";
         for (int i = 10; i < 35; i++)
            sql += "insert into mesel00h values ('E" + i + "','Y','N','N');insert into mesmt00d1 values ('A" + (i < 33 ? 1 : 2) + "','E" + i + "','L','B1',1,0);";
         Fill(sql);

         // A successful run returns an empty reply.
         Assert.Empty(Run("1", "202612"));
         string list = "MTA" + DateTime.Now.ToString("yyyyMMdd");
         // The 23 W1 lines split as 20 plus 3, and W2 gets a third sheet of 2. No OLD row remains.
         Assert.Equal(list + "0001 W1 20," + list + "0002 W1 3," + list + "0003 W2 2", Query("select h.mt_list || ' ' || h.mt_whno || ' ' || count(d.guid) from mesmt20h h left join mesmt20d1 d on d.mt_list = h.mt_list group by h.mt_list"));
         string cards = Query("select mt_card || ' ' || mt_list from mesmt20d1 order by mt_card");
         Assert.StartsWith("000001 " + list + "0001,", cards);
         // Card numbers keep running across sheets: card 20 ends the first sheet and card 21
         // starts the next.
         Assert.Contains("000020 " + list + "0001,000021 " + list + "0002,", cards);
         Assert.EndsWith("000024 " + list + "0003,000025 " + list + "0003", cards);
      }

      [Theory]
      [InlineData("2", "E2")]
      [InlineData("3", "E3")]
      [InlineData("9", "E1,E2,E2,E3,E9")]
      [InlineData("5", "")]
      public void CountTypeChoosesTheLines(string sort, string lines)
      {
         // All four bounds are passed empty, so only the count type filters.
         RangesChooseTheLines(sort, "", "", "", "", lines);
      }

      /// <summary>
      /// An empty bound leaves that side open. E9 drops out whenever a warehouse bound is given,
      /// since X9 maps to no warehouse.
      /// </summary>
      [Theory]
      [InlineData("9", "W1", "W2", "", "", "E1,E2,E2,E3")]
      [InlineData("9", "W1", "", "", "", "E1,E2")]
      [InlineData("9", "", "W2", "", "", "E2,E3")]
      [InlineData("9", "", "", "E2", "E3", "E2,E2,E3")]
      [InlineData("9", "", "", "", "E3", "E3")]
      [InlineData("9", "W2", "", "E2", "", "E2")]
      public void RangesChooseTheLines(string sort, string whLow, string whHigh, string elLow, string elHigh, string lines)
      {
         Fill(Sample);
         Run(sort, "202612", whLow, whHigh, elLow, elHigh);
         Assert.Equal(lines, Query("select el_no from mesmt20d1 order by el_no"));
      }

      [Fact]
      public void FailureReportsAndKeepsEarlierSheets()
      {
         Fill(Earlier);
         // A request without the MT20A table also fails with ErrMsg.
         Assert.True(new AppProxy().TranMT20(new ExchData()).ContainsKey("ErrMsg"));
         // Dropping this table makes the run fail partway through.
         Query("drop table mespb17h");
         Assert.True(Run("1", "202612").ContainsKey("ErrMsg"));
         // OLD is still in both tables after the failed run.
         Assert.Equal("OLD,OLD", Query("select mt_list from mesmt20h union all select mt_list from mesmt20d1"));
      }
   }
}
