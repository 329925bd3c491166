namespace Calvotro.ModuleConfigurator.Plugins.DT400CellLogicRuleEditor
{
   /// <summary>
   /// Base class of the formula's expression tree; code generation walks it through the visitors.
   /// </summary>
   public abstract class Expression
   {
      public abstract void Accept(IVisitor visitor);
   }

   /// <summary>
   /// Binary operators node.
   /// </summary>
   public class BinaryExpression : Expression
   {
      /// <summary>
      /// The available operations.
      /// </summary>
      /// <remarks>
      /// Defines all the operations accepted by Binary operation node.
      /// </remarks>
      public enum EOperation : byte
      {
         eAssign = 0,
         eBitwiseOr,
         eBitwiseXor,
         eBitwiseAnd,
      }
      
      /// <summary>
      /// Initializes a new instance of the <see cref="BinaryExpression"/> class.
      /// </summary>
      /// <param name="operation">The operation.</param>
      /// <param name="leftOp">The left operand.</param>
      /// <param name="rightOp">The right operand.</param>
      public BinaryExpression(EOperation operation, Expression leftOp, Expression rightOp)
      {
         // The operands come from the parser, and the visitors treat a Variable operand
         // differently from a nested expression.
         Operation = operation;
         LeftOperand = leftOp;
         RightOperand = rightOp;
      }

      /// <summary>
      /// Gets the operation to perform with the <see cref="LeftOperand"/> and <see cref="RightOperand"/>.
      /// </summary>
      /// <value>
      /// Enumerator to =, &amp;, ^, |
      /// <c>EXPRESSION = OPERAND &amp; OPERAND</c> for <see cref="EOperation.eBitwiseAnd"/></value>
      public EOperation Operation { get; }

      /// <summary>
      /// Gets the left operand.
      /// </summary>
      /// <value>
      /// <c><see cref="LeftOperand"/> = EXPRESSION</c>
      /// </value>
      public virtual Expression LeftOperand { get; }

      /// <summary>
      /// Gets the right operand.
      /// </summary>
      /// <value>
      /// <c>EXPRESSION = <see cref="RightOperand"/></c>
      /// </value>
      public virtual Expression RightOperand { get; }
      
      /// <summary>
      /// Accepts Binary expression node.
      /// </summary>
      /// <param name="visitor">The visitor.</param>
      public override void Accept(IVisitor visitor)
      {
         // Double dispatch, so the visitor's overload chosen is the one for this node type.
         visitor.Visit(this);
      }
   }
}
