/*
 * Rebuilds the stock-count sheets for one year-month inside a single transaction. TranMT20 reads
 * the filter row, deletes that month's existing header and detail rows, and selects stock rows
 * narrowed by count type and by optional warehouse and item bounds. Each selected row becomes a
 * detail row with a running card number. A new header with a fresh list number starts at each
 * warehouse and after every twenty rows.
 */
using System;
using System.Data;
using ObdaLin.Framework;
using ObdaLin.DBAccess;
using ObdaLin.APSYS;

namespace ObdaLin.AppLib.APMT0A
{
	/// <summary>
	/// 此 DataLogic Class 之 ClassID 為 mesmt20h。
	/// </summary>
	public class mesmt20h : ObdaLin.DBAccess.logicBase
	{
        /// <summary>
        /// Names the header table and its key column for the logicBase members.
        /// </summary>
        public mesmt20h()
        {
            mainDataTable = "mesmt20h";   //FROM TABLE
           KeyList = "mt_list";          //PRIMARY KEY
        }

      public ExchData TranMT20(ExchData Parameters)
      {
         // Closing quote, comma, opening quote: placed between values, it turns the concatenation
         // into one quoted value list for the inserts.
         string wsep="','";
         InitilizeParam(Parameters);
         try
         {
            SQLdb.BeginTran();
            ExchTable tb= (ExchTable) SQLdb.GetParam["MT20A"];
            // Quotes are doubled in each value because the value is pasted into a SQL string
            // literal.
            string wsort=tb["w_sort"].ToString().Replace("'", "''");	//盤點類別
            string wym=tb["w_ym"].ToString().Replace("'", "''");	//年月
            string wmt_codel=tb["mt_codel"].ToString().Replace("'", "''");	//盤點倉別
            string wmt_codeh=tb["mt_codeh"].ToString().Replace("'", "''");
            string wel_nol=tb["el_nol"].ToString().Replace("'", "''");	//器材編號
            string wel_noh=tb["el_noh"].ToString().Replace("'", "''");
            // Collects the optional warehouse and item conditions, and stays empty when no bound
            // is given.
            string wsqlel ="";
            //刪除掉明細檔
            string sql = "delete from mesmt20d1 where mt_ym='" + wym + "' ";
            SQLdb.ExecuteNonQuery(sql);
            //刪除掉主檔
            sql = "delete from mesmt20h where mt_ym='" + wym + "' ";
            SQLdb.ExecuteNonQuery(sql);
            // Two bounds give an inclusive range and one bound gives an exact match; for example,
            // mt_codel 'A' with mt_codeh empty yields d.mt_whno='A'.
            if (wmt_codel!="" && wmt_codeh!="")
               wsqlel = " d.mt_whno>='"+wmt_codel+"' and d.mt_whno <='"+wmt_codeh+"' ";
            else  if (wmt_codel!="")
               wsqlel = " d.mt_whno='"+wmt_codel+"'";
            else  if (wmt_codeh!="")
               wsqlel =   "  d.mt_whno ='"+wmt_codeh+"' ";
             if (wel_nol!="" && wel_noh!="")
               {
                  // Adds and only when a warehouse condition already exists.
                  if (wsqlel!="")
                     wsqlel += " and " ;
                  wsqlel = wsqlel+" a.el_no>='"+wel_nol+"' and a.el_no <='"+wel_noh+"' ";
               }
               else  if (wel_nol!="")
               {
                  if (wsqlel!="")
                     wsqlel += " and " ;
                  wsqlel=wsqlel+" a.el_no='"+wel_nol+"'" ;
               }
               else  if (wel_noh!="")
               {
                  if (wsqlel!="")
                     wsqlel += " and " ;
                  wsqlel=wsqlel+" a.el_no ='"+ wel_noh     +"' " ; 
               }
                  // The leading and lets the fragment follow the fixed join conditions in each
                  // query.
                  if (wsqlel!="")
                     wsqlel = " and " +wsqlel;
            // Count type picks the item flag column: 1 uses el_mtyear, 2 uses el_mtseas and 3 uses
            // el_mtmoth. Other values except 5 apply no flag and no bin-code test. The (+) marks
            // Oracle outer joins.
            switch(wsort)
            {
               case "1":   //年度
                  sql = "select d.mt_whno,a.mt_area,a.el_no,a.lot_no,a.bin_no,a.mt_qty,a.mt_qty1 " +
                        " from mesmt00d1 a ,mesel00h b ,mespb11h c" +
                        ",mespb17h d " +
                        " where  a.el_no=b.el_no(+) and a.bin_no = c.bin_no(+) " +
                        " and a.mt_area = d.mt_area(+) " +
                        " and c.bn_code<>'3' " +
                        " and b.el_mtyear='Y' " +
                        wsqlel +
                        " order by d.mt_whno,a.mt_area,a.el_no";
                  break;
               case "2":  //季度
                  sql = "select d.mt_whno,a.mt_area,a.el_no,a.lot_no,a.bin_no,a.mt_qty,a.mt_qty1 " +
                        " from mesmt00d1 a ,mesel00h b ,mespb11h c" +
                        ",mespb17h d " +
                        " where  a.el_no=b.el_no(+) and a.bin_no = c.bin_no(+) " +
                        " and a.mt_area = d.mt_area(+) " +
                        " and c.bn_code<>'3' " +
                        " and b.el_mtseas='Y' " +
                        wsqlel+
                        " order by d.mt_whno,a.mt_area,a.el_no";
                  break;
               case "3":   //月份
                  sql = "select d.mt_whno,a.mt_area,a.el_no,a.lot_no,a.bin_no,a.mt_qty,a.mt_qty1 " +
                        " from mesmt00d1 a ,mesel00h b ,mespb11h c" +
                        ",mespb17h d " +
                        " where  a.el_no=b.el_no(+) and a.bin_no = c.bin_no(+) " +
                        " and a.mt_area = d.mt_area(+) " +
                        " and c.bn_code<>'3' " +
                        " and b.el_mtmoth='Y' " +
                        wsqlel+
                        " order by d.mt_whno,a.mt_area,a.el_no";
                  break;
               case "5":   //員工
                  break;
               default:  //全部
                  sql = "select d.mt_whno,a.mt_area,a.el_no,a.lot_no,a.bin_no,a.mt_qty,a.mt_qty1 " +
                     " from mesmt00d1 a ,mesel00h b ,mespb11h c" +
                     ",mespb17h d " +
                     " where  a.el_no=b.el_no(+) and a.bin_no = c.bin_no(+) " +
                     " and a.mt_area = d.mt_area(+) " +
                      wsqlel+
                     " order by d.mt_whno,a.mt_area,a.el_no";
                  break;
            }
                  DataTable dt =  SQLdb.ExecuteQuery(sql);
            int iline=0;
            string wmt_list="";
            int icard=0;
            string wcardformat ="000000";
            string wwhno="";
            // The server date as yyyy/mm/dd stamps the header date and CNL_DATE, and it feeds
            // list-number generation.
            sql = "select to_char(sysdate,'yyyy/mm/dd') from dual";
            string wdate = SQLdb.ExecuteScalar(sql).ToString().Replace("'", "''");
            foreach(DataRow dr in dt.Rows)
            {
               icard++;
               iline++;
               string mt_whno=dr["mt_whno"].ToString().Replace("'", "''");
               string mt_area=dr["mt_area"].ToString().Replace("'", "''");
               string el_no=dr["el_no"].ToString().Replace("'", "''");
               string lot_no=dr["lot_no"].ToString().Replace("'", "''");
               string bin_no=dr["bin_no"].ToString().Replace("'", "''");
               string mt_qty=dr["mt_qty"].ToString().Replace("'", "''");
               // Card numbers run across the whole result without resetting, so the 21st row gets
               // 000021.
               string mt_card = icard.ToString(wcardformat);
               // A page holds twenty rows: rows 1-20 of one warehouse share a list, and row 21
               // starts another. A warehouse change at row 8 starts a new one at once. The first
               // row always starts one, since iline becomes 1.
               if (iline==21 || mt_whno!=wwhno)
                  iline=1;
               if (iline==1)
               {
                  wwhno=mt_whno;
                  string guid =  System.Guid.NewGuid().ToString();
                  // A new list number is drawn per page; a null result becomes empty.
                  wmt_list = ObdaLin.APSYS.AppServer.AutoNOA(SQLdb,wdate,"MT","A","mesmt20h","mt_list","");
                  wmt_list = (wmt_list ?? "").Replace("'", "''");
                  sql = "insert into mesmt20h (guid,mt_code,mt_date,mt_id,mt_list,mt_ym,mt_whno) "  + 
                      " values( '"+guid+wsep+wsort+wsep+wdate+wsep+"1"+wsep+wmt_list+wsep+wym+wsep+mt_whno+"')";
                  SQLdb.ExecuteNonQuery(sql);
               }
               string mt_cnldate=wdate;
               string mt_cnlid="";
               string guid1 =  System.Guid.NewGuid().ToString();
               // Each detail row carries the current page's list number, which ties it to the
               // header just written.
               sql = "insert into MESMT20D1  (BIN_NO,CNL_DATE,CNL_USER,EL_NO,GUID, LOT_NO,MT_AREA,MT_CARD,MT_LIST,MT_QTY,MT_YM	) values  ('" + bin_no+wsep+mt_cnldate+wsep+mt_cnlid+ wsep+el_no+wsep +
                      guid1+wsep+lot_no+wsep+mt_area+wsep+mt_card +wsep+wmt_list+wsep+mt_qty+wsep+wym+"')";

                  SQLdb.ExecuteNonQuery(sql);
                                 
            }
            // Committed only after every detail row is inserted.
            SQLdb.Commit();
         }
            catch (Exception LE)
            {
               // Rollback undoes the deletes as well, so a failed rebuild leaves the earlier
               // sheets in place.
               SQLdb.Rollback();
               OnLogicBaseError(LE,"");
            }
            finally
            {
               // The connection is closed on both paths, and SendParam is returned either way.
               SQLdb.Close();
            }
         return SQLdb.SendParam;
      }
	}
}
