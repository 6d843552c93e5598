// Stand-in for the ObdaLin framework's data-logic base class (ObdaLin.DBAccess.logicBase), which can't be had.
using System;
using ObdaLin.Framework;

namespace ObdaLin.DBAccess
{
   public class logicBase
   {
      protected string mainDataTable;
      protected string KeyList;
      protected SQLdb SQLdb;

      protected void InitilizeParam(ExchData Parameters)
      {
         SQLdb = new SQLdb();
         SQLdb.GetParam = Parameters;
         SQLdb.SendParam = new ExchData();
      }

      protected void OnLogicBaseError(Exception LE, string msg)
      {
         SQLdb.SendParam["ErrMsg"] = msg + LE.Message;
      }
   }
}
