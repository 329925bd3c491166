/*
 * Walks an expression tree as a visitor and turns it into a linear series of register and memory
 * actions, using the abstract operations inherited from CodeInterpreter. Each binary node picks
 * one of three orderings, depending on which of its operands are plain variables. A compound right
 * operand is evaluated first. When both sides are compound, the right result is parked with
 * PushToMemory and brought back with PullFromMemory after the operation. An assignment is accepted
 * only when its right operand is a variable.
 */
using System;

namespace Calvotro.ModuleConfigurator.Plugins.DT400CellLogicRuleEditor
{
   /// <summary>
   /// Defines a code generator for DT400.
   /// </summary>
   internal abstract class CodeGenerator : CodeInterpreter, IVisitor
   {
      #region IVisitor Members
      /// <summary>
      /// Treats the specified Unary operation expression.
      /// </summary>
      /// <param name="expression">The Unary expression.</param>
      public virtual void Visit(UnaryExpression expression)
      {
         // A bare variable needs an explicit move into the register before it is negated. A nested
         // operand already leaves its result there.
         if (expression.Operand.GetType() == typeof (Variable))
         {
            MoveToReg();
         }

         expression.Operand.Accept(this);

         switch (expression.Operation)
         {
            case UnaryExpression.EOperation.eNegation:
               Negate();
               break;
         }
      }

      /// <summary>
      /// Treats the specified binary operation expression.
      /// </summary>
      /// <param name="expression">The binary expression.</param>
      public virtual void Visit(BinaryExpression expression)
      {
         // Check if both operands are variables.
         bool isLeftVariable = expression.LeftOperand.GetType() == typeof (Variable),
             isRightVariable = expression.RightOperand.GetType() == typeof (Variable);

         // Instruction that puts the left operand on register.
         if (isLeftVariable & isRightVariable)
         {
            // Instruction that puts the Right operand on register.
            MoveToReg();
         }

         // Evaluate the left side, emit the operation, then visit the right variable so it serves
         // as the operation's operand. For "a -> b" this gives: move a to the register, then the
         // store action, then b.
         if (isRightVariable)
         {
            expression.LeftOperand.Accept(this);
            switch (expression.Operation)
            {
               case BinaryExpression.EOperation.eAssign:
                  Assign();
                  break;
               case BinaryExpression.EOperation.eBitwiseOr:
                  BitwiseOr();
                  break;
               case BinaryExpression.EOperation.eBitwiseXor:
                  BitwiseXor();
                  break;
               case BinaryExpression.EOperation.eBitwiseAnd:
                  BitwiseAnd();
                  break;
            }
            expression.RightOperand.Accept(this);
         }
         else
         {
            // A compound right side is evaluated first, so its result sits in the register.
            expression.RightOperand.Accept(this);

            // Only the left operand is variable.
            if (isLeftVariable)
            {
               switch (expression.Operation)
               {
                  case BinaryExpression.EOperation.eAssign:
                     // An assignment whose right side is not a variable is refused.
                     throw new ArgumentException( Properties.Resources.AssignError);
                  case BinaryExpression.EOperation.eBitwiseOr:
                     BitwiseOr();
                     expression.LeftOperand.Accept(this);
                     break;
                  case BinaryExpression.EOperation.eBitwiseXor:
                     BitwiseXor();
                     expression.LeftOperand.Accept(this);
                     break;
                  case BinaryExpression.EOperation.eBitwiseAnd:
                     BitwiseAnd();
                     expression.LeftOperand.Accept(this);
                     break;
               }
            }
            else
            {
               // The right result is parked before the left side overwrites the register. It is
               // pulled back only after the operation is emitted.
               PushToMemory();
               expression.LeftOperand.Accept(this);

               switch (expression.Operation)
               {
                  case BinaryExpression.EOperation.eAssign:
                     throw new ArgumentException( Properties.Resources.AssignError);
                  case BinaryExpression.EOperation.eBitwiseOr:
                     BitwiseOr();
                     break;
                  case BinaryExpression.EOperation.eBitwiseXor:
                     BitwiseXor();
                     break;
                  case BinaryExpression.EOperation.eBitwiseAnd:
                     BitwiseAnd();
                     break;
               }
               PullFromMemory();
            }
         }
      }

      /// <summary>
      /// In this class, visiting a variable emits nothing.
      /// </summary>
      public virtual void Visit(Variable variable) {}

      #endregion
   }
}
