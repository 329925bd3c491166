namespace Calvotro.ModuleConfigurator.Plugins.DT400CellLogicRuleEditor
{
   /// <summary>
   /// Represents an indexed variable.
   /// </summary>
   public class Variable : Expression 
   {
      /// <summary>
      /// The available types of variables.
      /// </summary>
      /// <remarks>
      /// Defines the set of variables accepted
      /// by a variable node.
      /// </remarks>
      public enum EType : byte
      {
         /// <summary>
         /// The order differs from CodeInterpreter.EData, which starts with eNoData and has
         /// eMemoryLocal, so the generator maps each value explicitly.
         /// </summary>
         eSysStatusGlobal = 0,
         eSysStatusError,
         eSysStatusWarning,
         eMemorySetPC,
         eMemoryGlobal,
         eMemoryCycle,
         /// <summary>
         /// No EData counterpart exists, so the generator writes no data bits for this type.
         /// </summary>
         eMemoryPort,
         eStatusFrequency,
         eStatusVariable,
         ecnTestPoint,
         ecnTestStability,
         ecnTestJumpFlag,
         ecnTestJumpActive,
         ecnTestTrend,
      }

      /// <summary>
      /// Initializes a new instance of the <see cref="Variable"/> class.
      /// </summary>
      /// <param name="type">The variable's type.</param>
      /// <param name="index">The variable's index.</param>
      public Variable(EType type, byte index)
      {
         Type = type;
         // Only the low six bits fit in an instruction, so indices above 63 overflow into the
         // data-type field when encoded.
         m_Index = index;
      }

      /// <summary>
      /// Gets the variable's type.
      /// </summary>
      /// <value>
      /// The <see cref="EType"/> of variable represented by this node.
      /// </value>
      public EType Type { get; }

      /// <summary>
      /// Gets the variable's index.
      /// </summary>
      /// <value>
      /// The variable's index.
      /// </value>
      public byte Index
      {
         get { return m_Index; }
      }

      /// <summary>
      /// Accepts a Variable node.
      /// </summary>
      /// <param name="visitor">The visitor.</param>
      public override void Accept(IVisitor visitor)
      {
         visitor.Visit(this);
      }
      
      /// <summary>
      /// The variable's index.
      /// </summary>
      /// <remarks>
      /// All variables have an index that represents the identifier of that variable. 
      /// This allows to store more than one variable of the same type and to identify them individually.
      /// </remarks>
      private readonly byte m_Index;
   }
}
