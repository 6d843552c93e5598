// Stand-in for the ObdaLin framework's request and reply containers (ObdaLin.Framework), which can't be had.
using System.Collections.Generic;

namespace ObdaLin.Framework
{
   public class ExchData : Dictionary<string, object>
   {
   }

   public class ExchTable : Dictionary<string, object>
   {
   }
}
