namespace Calvotro.ModuleConfigurator.Plugins.DT400CellLogicRuleEditor
{
   /// <summary>
   /// Unary operators node.
   /// </summary>
   public class UnaryExpression : Expression
   {
      /// <summary>
      /// The available operations.
      /// </summary>
      /// <remarks>
      /// Defines all the operations accepted by Unary node.
      /// </remarks>
      public enum EOperation : byte
      {
         /// <summary>
         /// Negation is the only unary operator here; another value falls through the generator's
         /// switch unhandled.
         /// </summary>
         eNegation = 0,
      }
      
      /// <summary>
      /// Initializes a new instance of the <see cref="UnaryExpression"/> class.
      /// </summary>
      /// <param name="operation">The operation.</param>
      /// <param name="operand">The operand.</param>
      public UnaryExpression(EOperation operation, Expression operand)
      {
         Operation = operation;
         Operand = operand;
      }

      /// <summary>
      /// Gets the operation to execute with the <see cref="Operand"/>.
      /// </summary>
      /// <value>
      /// <see cref="EOperation"/>
      /// <c>EXPRESSION = !OPERAND</c>
      /// </value>
      public EOperation Operation { get; }

      /// <summary>
      /// Gets the operand.
      /// </summary>
      /// <value>
      /// <c>EXPRESSION = OPERAND</c>
      /// </value>
      public virtual Expression Operand { get; }

      /// <summary>
      /// Accepts an Unary operation node.
      /// </summary>
      /// <param name="visitor">The visitor.</param>
      public override void Accept(IVisitor visitor)
      {
         // Visitors first move a Variable operand into the register, then apply the operator.
         visitor.Visit(this);
      }
   }
}
