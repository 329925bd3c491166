using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;

namespace Calvotro.ModuleConfigurator.Plugins.DT400CellLogicRuleEditor
{
   /// <summary>
   /// Decompiles DT400 logic rule binary code to a readable format.
   /// </summary>
   internal class Decompiler : CodeInterpreter
   {
      #region Constants declaration
      /// <summary>
      /// Templates for String.Format: a parenthesised sub-formula, a prefix unary operator, and an
      /// infix binary operator with the symbol as argument 0 and the operands as 1 and 2.
      /// </summary>
      private const string c_strParenthesisTemplate = "({0})";
      private const string c_strUnaryActionTemplate = "{0}{1}";
      /// <summary>
      /// Argument 0 is the symbol, so "{1} {0} {2}" with ("|", "memGL.1", "sysER.2") yields
      /// "memGL.1 | sysER.2".
      /// </summary>
      private const string c_strBinaryActionTemplate = "{1} {0} {2}";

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
         /// <summary>
         /// The values here are only keys into the symbol/priority map; they are not the action
         /// codes stored in instructions.
         /// </summary>
         public enum ECode : byte
         {
            eNegation = 0,
            eBitwiseOr,
            eBitwiseXor,
            eBitwiseAnd,
            eAssign
         };
         
         /// <summary>
         /// Initializes a new instance of the <see cref="Operation"/> class.
         /// </summary>
         /// <param name="eCode">The operation's code.</param>
         /// <param name="nPriority">The operation's priority.</param>
         /// <param name="strSymbol">The operation's symbol.</param>
         public Operation(ECode eCode, int nPriority, string strSymbol)
         {
            Code = eCode;
            Priority = nPriority;
            Symbol = strSymbol;
         }

         /// <summary>
         /// Gets the operation's code.
         /// </summary>
         /// <value>
         /// The <see cref="ECode"/> value.
         /// </value>
         public ECode Code { get; private set; }

         /// <summary>
         /// Gets the operation's priority.
         /// </summary>
         /// <remarks>
         /// The operators with bigger priority will be evaluated first.
         /// </remarks>
         /// <value>
         /// Returns an integer that defines the operation's priority.
         /// </value>
         public int Priority { get; private set; }

         /// <summary>
         /// Gets the operation's symbol that will be used in the formula.
         /// </summary>
         /// <value>
         /// Returns a string that will be used to compose and decompose the logic rule formula.
         /// </value>
         public string Symbol { get; private set; }
      }
      
      /// <summary>
      /// The mapping that relates each <see cref="Operation"/> to its code.
      /// </summary>
      private static readonly SortedDictionary<Operation.ECode, Operation> s_mapCodeOperation = new SortedDictionary<Operation.ECode, Operation>()
      {
         {Operation.ECode.eAssign, new Operation(Operation.ECode.eAssign, 3, "->")}, 
         {Operation.ECode.eBitwiseOr, new Operation(Operation.ECode.eBitwiseOr, 2, "|")}, 
         {Operation.ECode.eBitwiseXor, new Operation(Operation.ECode.eBitwiseXor, 2, "^")}, 
         {Operation.ECode.eBitwiseAnd, new Operation(Operation.ECode.eBitwiseAnd, 1, "&")}, 
         {Operation.ECode.eNegation, new Operation(Operation.ECode.eNegation, 0, "!")}
      };
      #endregion

      #region Constructors
      /// <summary>
      /// Initializes a new instance of the <see cref="Decompiler"/> class.
      /// </summary>
      public Decompiler()
      {
         // Holds the text of each operand parked in local memory, so an eMemoryLocal operand can
         // be read back as text.
         m_Stack = new Stack<string>();
         
         Formula = null;

         // A fixed culture keeps the formatted variable indices the same whatever the user's
         // regional settings are.
         m_Culture = new CultureInfo("en-US");
      }
      #endregion
      
      #region Properties
      /// <summary>
      /// Gets the readable formula bounded by current object.
      /// </summary>
      /// <value>
      /// The formula created with current object.
      /// </value>
      public string Formula { get; private set; }
      #endregion

      #region Methods
      /// <summary>
      /// Pulls the value from memory.
      /// </summary>
      /// <remarks>
      /// Pops one formula from the stack.
      /// </remarks>
      protected override void PullFromMemory()
      {
         // The popped text is discarded; GetOperand reads it with Peek before this call.
         m_Stack.Pop();
      }
      
      /// <summary>
      /// Pushes the current value to memory.
      /// </summary>
      /// <remarks>
      /// Pushes the current formula to the stack.
      /// </remarks>
      protected override void PushToMemory()
      {
         // Called after a MoveRegToMem into local memory, so the formula built so far becomes a
         // later operand and decoding carries on from it.
         m_Stack.Push(Formula);
      }
      
      /// <summary>
      /// Moves a variable to the register.
      /// </summary>
      protected override void MoveToReg()
      {
         // Reset last priority.
         m_nLastPriority = 0;
         // Each MoveToReg starts a new sub-formula, so the prior priority must not force
         // parentheses onto a plain variable.
         Formula = GetOperand(m_eOperandType, m_cOperandIndex);
      }
      
      /// <summary>
      /// Assigns a value to a variable.
      /// </summary>
      protected override void Assign()
      {
         DoBinaryOperation(Operation.ECode.eAssign);
      }
      
      /// <summary>
      /// Makes the bitwise OR operation.
      /// </summary>
      protected override void BitwiseOr()
      {
         DoBinaryOperation(Operation.ECode.eBitwiseOr);
      }
      
      /// <summary>
      /// Makes the bitwise XOR operation.
      /// </summary>
      protected override void BitwiseXor()
      {
         DoBinaryOperation(Operation.ECode.eBitwiseXor);
      }
      
      /// <summary>
      /// Makes the bitwise AND operation.
      /// </summary>
      protected override void BitwiseAnd()
      {
         DoBinaryOperation(Operation.ECode.eBitwiseAnd);
      }
      
      /// <summary>
      /// Makes the negation operation.
      /// </summary>
      protected override void Negate()
      {
         // Apply the negation on register or stack.
         Formula = String.Format(c_strUnaryActionTemplate, s_mapCodeOperation[Operation.ECode.eNegation].Symbol, WrapToParenthesis(Operation.ECode.eNegation));
         // Records the negation's priority so the next operator can decide whether to wrap "!x" in
         // parentheses.
         m_nLastPriority = s_mapCodeOperation[Operation.ECode.eNegation].Priority;
      }
      
      /// <summary>
      /// Decompiles the specified instructions.
      /// </summary>
      /// <param name="arInstructions">The instructions.</param>
      public void Decompile(ushort[] arInstructions)
      {
         // Null is only asserted; in a release build a null array throws on the first Length
         // access.
         Debug.Assert(arInstructions != null);
         
         // Resets all state so one instance can decode several rules; a program that starts with a
         // terminator leaves Formula null.
         Formula = null;
         m_nLastPriority = 0;
         

	      // Final check avoids infinite loop due to possible corrupted data.
         int nIndex = 0;
         // Stops at the array end, at an end-of-operation word, or at an empty word; each check
         // reads the top five bits of the instruction.
         while( nIndex < arInstructions.Length && ((arInstructions[nIndex] & (int)EMask.eAction) >> (int)EShift.eAction) != (int)EAction.eEndOperation && ((arInstructions[nIndex] & (int)EMask.eAction) >> (int)EShift.eAction) != (int)EAction.eNoAction)
         {
            // Decompose instruction into it's components.
            m_eAction = (EAction)((arInstructions[nIndex] & (int)EMask.eAction) >> (int)EShift.eAction);
            // Bits 6 to 10 hold the data type. For example 0x0945 gives action 1, data 5, index 5.
            m_eOperandType = (EData)((arInstructions[nIndex] & (int)EMask.eData) >> (int)EShift.eData);
            // The low six bits give indices 0 to 63.
            m_cOperandIndex = (byte)(arInstructions[nIndex] & (int)EMask.eIndex);

            // Treat instruction according to his type.
            switch (m_eAction)
            {
               // These two cases cannot be reached because the loop condition already stops on
               // both codes.
               case EAction.eNoAction:
                  break;
               case EAction.eEndOperation:
                  break;
               case EAction.eMoveToReg:
                  MoveToReg();
                  break;
               case EAction.eMoveRegToMem:
                  // An assignment is always performed after a "MoveToReg" action.
                  if (EData.eMemoryGlobal == m_eOperandType || EData.eMemoryCycle == m_eOperandType)
                  {
                     // A global- or cycle-memory store appears in the formula as "x -> memGL.n";
                     // the register value is not pushed onto the stack, which holds only what
                     // the generator parks in local memory.
                     Assign();
                  }
                  else
                  {
                     // Any other target, such as local memory, only parks the current formula for
                     // later reuse.
                     PushToMemory();
                  }
                  break;
               case EAction.eNegation:
                  Negate();
                  break;
               case EAction.eBitwiseOr:
                  BitwiseOr();
                  break;
               case EAction.eBitwiseAnd:
                  BitwiseAnd();
                  break;
               case EAction.eBitwiseXor:
                  BitwiseXor();
                  break;
            }
            
            nIndex++;
         }
      }
      
      /// <summary>
      /// Performs the binary operation.
      /// </summary>
      /// <param name="eOpCode">The operation code.</param>
      private void DoBinaryOperation(Operation.ECode eOpCode)
      {
         // Apply operation between the element on the top of the stack with the
         // the one defined on current action (in case of variable) or on the
         // register (in case of negation).
         Formula = String.Format(c_strBinaryActionTemplate, 
            s_mapCodeOperation[eOpCode].Symbol, 
            WrapToParenthesis(eOpCode), 
            GetOperand(m_eOperandType, m_cOperandIndex));
         // Saved so the next operation can wrap this one's text in parentheses when its own
         // priority is lower.
         m_nLastPriority = s_mapCodeOperation[eOpCode].Priority;
      }
      
      /// <summary>
      /// Wraps the current formula in parenthesis if its priority is smaller than current operation.
      /// </summary>
      /// <param name="eOpCode">The operation code.</param>
      /// <returns>Returns formula wrapped in parenthesis if its priority is smaller than current operation,
      ///  otherwise returns current formula.</returns>
      private string WrapToParenthesis( Operation.ECode eOpCode )
      {
         string strRes;
         
         // Wraps only when the previous priority is strictly higher. Equal priorities, such as "|"
         // after "^", stay unwrapped and read left to right.
         if( m_nLastPriority > s_mapCodeOperation[eOpCode].Priority )
         {
            // Embrace accumulated formula in parenthesis for operators with greater priority.
            strRes = String.Format( c_strParenthesisTemplate, Formula );
         }
         else
         {
            strRes = Formula;
         }
         
         return strRes;
      }
      
      /// <summary>
      /// Gets the value of the variable represented by the specified operand.
      /// </summary>
      /// <param name="eOperandType">The operand type.</param>
      /// <param name="cOperandIndex">The operand index to the <paramref name="eOperandType"/>.</param>
      /// <returns>Returns the value of the variable represented by <paramref name="eOperandType"/> and <paramref name="cOperandIndex"/>.</returns>
      private string GetOperand(EData eOperandType, byte cOperandIndex)
      {
         string strRes = null;
         switch (eOperandType)
         {
            case EData.eNoData:
               // Some instructions carry no operand, and they produce an empty string in the text.
               strRes = "";
               break;
            // Reading local memory pops the stack, so each pushed formula can be used only once.
            // An empty stack throws InvalidOperationException.
            case EData.eMemoryLocal:
               // Get value from local memory.
               strRes = String.Format(c_strParenthesisTemplate, m_Stack.Peek());
               // Release top of the stack after operation complete.
               PullFromMemory();
               break;
            case EData.eSysStatusGlobal:
               strRes = String.Format(m_Culture, "sysGL.{0}", cOperandIndex);
               break;
            case EData.eSysStatusError:
               strRes = String.Format(m_Culture, "sysER.{0}", cOperandIndex);
               break;
            case EData.eSysStatusWarning:
               strRes = String.Format(m_Culture, "sysWR.{0}", cOperandIndex);
               break;
            case EData.eMemorySetPC:
               strRes = String.Format(m_Culture, "memPC.{0}", cOperandIndex);
               break;
            case EData.eMemoryGlobal:
               strRes = String.Format(m_Culture, "memGL.{0}", cOperandIndex);
               break;
            case EData.eMemoryCycle:
               strRes = String.Format(m_Culture, "memCY.{0}", cOperandIndex);
               break;
			   case EData.eStatusFrequency:
               strRes = String.Format(m_Culture, "stFREQ.{0}", cOperandIndex);
               break;
            case EData.eStatusVariable:
               strRes = String.Format(m_Culture, "stVAR.{0}", cOperandIndex);
               break;
            case EData.ecnTestPoint:
               strRes = String.Format(m_Culture, "cnTP.{0}", cOperandIndex);
               break;
            case EData.ecnTestStability:
               strRes = String.Format(m_Culture, "cnST.{0}", cOperandIndex);
               break;
            case EData.ecnTestJumpFlag:
               strRes = String.Format(m_Culture, "cnJF.{0}", cOperandIndex);
               break;
            case EData.ecnTestJumpActive:
               strRes = String.Format(m_Culture, "cnJA.{0}", cOperandIndex);
               break;
            case EData.ecnTestTrend:
               strRes = String.Format(m_Culture, "cnLT.{0}", cOperandIndex);
               break;
         }

         // Types with no case here, such as an undefined value, return null, and String.Format
         // prints null as empty text.
         return strRes;
      }
      #endregion

      #region Private fields.
      private readonly Stack<string> m_Stack;
      private EAction m_eAction;
      private EData m_eOperandType;
      private byte m_cOperandIndex;
      private int m_nLastPriority;
      private readonly CultureInfo m_Culture;
      #endregion
   }
}
