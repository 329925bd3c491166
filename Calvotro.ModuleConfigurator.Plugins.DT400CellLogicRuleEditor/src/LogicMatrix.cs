namespace Calvotro.ModuleConfigurator.Plugins.DT400CellLogicRuleEditor
{
   /// <summary>
   /// Turns a rule's variable names into the names a module shows and back.
   /// </summary>
   /// <remarks>
   /// The tables of the MK22 and MK73 display names are not in the repository, so a rule passes
   /// through unchanged, in the names LogicRuleParser reads.
   /// </remarks>
   public static class LogicMatrix
   {
      public static string AssembleNames(string formula)
      {
         return formula;
      }

      public static string DisassembleNames(string formula)
      {
         return formula;
      }
   }
}
