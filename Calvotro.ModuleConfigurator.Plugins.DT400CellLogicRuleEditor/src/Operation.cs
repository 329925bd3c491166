namespace Calvotro.ModuleConfigurator.Plugins.DT400CellLogicRuleEditor
{
   /// <summary>
   /// Describes the available operations.
   /// </summary>
   /// <remarks>
   /// The operators with bigger priority will be evaluated first. 
   /// Because the processor executes each action at a time, 
   /// it's important to understand which operations will be evaluated first.
   /// </remarks>
   internal class Operation
   {
      public enum ECode : byte
      {
         /// <summary>
         /// Explicitly set to zero; the codes that follow increase by one in the order written.
         /// </summary>
         Negation = 0,
         BitwiseOr,
         BitwiseXor,
         BitwiseAnd,
         Assign
      };

      /// <summary>
      /// Initializes a new instance of the <see cref="Operation"/> class.
      /// </summary>
      /// <param name="code">The operation's code.</param>
      /// <param name="priority">The operation's priority.</param>
      /// <param name="symbol">The operation's symbol.</param>
      public Operation(ECode code, int priority, string symbol)
      {
         // All three values are set only here, so an instance does not change after construction.
         Code = code;
         Priority = priority;
         Symbol = symbol;
      }

      /// <summary>
      /// Gets the operation's code.
      /// </summary>
      /// <value>
      /// The <see cref="ECode"/> value.
      /// </value>
      public ECode Code { get; }

      /// <summary>
      /// Gets the operation's priority.
      /// </summary>
      /// <remarks>
      /// The operators with bigger priority will be evaluated first.
      /// </remarks>
      /// <value>
      /// Returns an integer that defines the operation's priority.
      /// </value>
      public int Priority { get; }

      /// <summary>
      /// Gets the operation's symbol that will be used in the formula.
      /// </summary>
      /// <value>
      /// Returns a string that will be used to compose and decompose the logic rule formula.
      /// </value>
      public string Symbol { get; }
   }
}
