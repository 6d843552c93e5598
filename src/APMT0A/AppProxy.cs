/*
 * Exposes the stock-count rebuild remotely by holding one mesmt20h instance and forwarding each
 * TranMT20 call to it.
 */
using System;
using ObdaLin.DBAccess;
using ObdaLin.Framework;

using ObdaLin.AppLib.APMT0A;

namespace ObdaLin.AppLib.APMT0A
{
    public class AppProxy : System.MarshalByRefObject
    {
      mesmt20h Apmt0a;
        public AppProxy()
        {
         Apmt0a = new mesmt20h();
        }
     
     public ExchData TranMT20 (ExchData exData)
		{
			return (Apmt0a.TranMT20(exData));
		}          
    }
  }
