// Does the ObdaLin application server's part, which can't be had: one TranMT20 request from the command line.
using System;
using ObdaLin.Framework;
using ObdaLin.AppLib.APMT0A;

namespace ObdaLin.Example
{
   public class Program
   {
      static void Main(string[] args)
      {
         // The six arguments fill the MT20A fields in order; a missing argument is sent as an
         // empty string, and arguments past the sixth are ignored.
         ExchData reply = new AppProxy().TranMT20(Request(args));
         foreach (var entry in reply)
            Console.WriteLine(entry.Key + "=" + entry.Value);
         // A reply without entries prints "done"; a failure reply is printed as its ErrMsg entry.
         if (reply.Count == 0)
            Console.WriteLine("done");
      }

      public static ExchData Request(string[] args)
      {
         string[] names = { "w_sort", "w_ym", "mt_codel", "mt_codeh", "el_nol", "el_noh" };
         ExchTable tb = new ExchTable();
         for (int i = 0; i < names.Length; i++)
            tb[names[i]] = i < args.Length ? args[i] : "";
         ExchData exData = new ExchData();
         exData["MT20A"] = tb;
         return exData;
      }
   }
}
