using System;

namespace Calvotro.ModuleConfigurator.Plugins.DT400CellLogicRuleEditor
{
   /// <summary>
   /// Builds the 14-word program by walking the tree, with at most 13 instructions plus the
   /// terminator the caller appends.
   /// </summary>
   internal class InstructionCodeGen : CodeGenerator
   {
      #region Constructors
      /// <summary>
      /// Initializes a new instance of the <see cref="InstructionCodeGen"/> class.
      /// </summary>
      public InstructionCodeGen()
      {
         // -1 means no instruction has been emitted yet.
         m_cMemoryIndex = 0;
         m_nInstrIndex = -1;
         Instructions = new ushort[MAX_INSTRUCTION_NUM];
      }
      #endregion
      
      #region Properties
      /// <summary>
      /// Gets the instruction code that can be interpreted by DT400.
      /// </summary>
      /// <value>
      /// The instruction code that can be interpreted by DT400.
      /// </value>
      public ushort[] Instructions { get; private set; }

      /// <summary>
      /// Gets the number of the instructions.
      /// </summary>
      /// <value>
      /// The instructions number.
      /// </value>
      public int InstrNum
      {
         get { return (m_nInstrIndex+1); }
      }
      #endregion

      #region Methods
      /// <summary>
      /// Treats the specified variable expression.
      /// </summary>
      /// <param name="variable">The variable.</param>
      public override void Visit(Variable variable)
      {
         // Instruction that puts the first operand on register.
         if (m_nInstrIndex < 0)
         {
            // A lone variable at the root needs a register load before it can be encoded.
            MoveToReg();
         }

         // Prepare instruction for receiving variable index;
         Instructions[m_nInstrIndex] &= (ushort) EMask.eAction;

         // Inserts the variables type.
         switch (variable.Type)
         {
            case Variable.EType.eSysStatusGlobal:
               // Example: global status index 3 gives 1<<6|3 = 0x43, ORed into the low 11 bits.
               Instructions[m_nInstrIndex] |= (ushort) ((int) EData.eSysStatusGlobal << (int) EShift.eData | variable.Index);
               break;
            case Variable.EType.eSysStatusError:
               Instructions[m_nInstrIndex] |= (ushort) ((int) EData.eSysStatusError << (int) EShift.eData | variable.Index);
               break;
            case Variable.EType.eSysStatusWarning:
               Instructions[m_nInstrIndex] |= (ushort) ((int) EData.eSysStatusWarning << (int) EShift.eData | variable.Index);
               break;
            case Variable.EType.eMemorySetPC:
               Instructions[m_nInstrIndex] |= (ushort) ((int) EData.eMemorySetPC << (int) EShift.eData | variable.Index);
               break;
            case Variable.EType.eMemoryGlobal:
               Instructions[m_nInstrIndex] |= (ushort) ((int) EData.eMemoryGlobal << (int) EShift.eData | variable.Index);
               break;
            case Variable.EType.eMemoryCycle:
               Instructions[m_nInstrIndex] |= (ushort) ((int) EData.eMemoryCycle << (int) EShift.eData | variable.Index);
               break;
			   case Variable.EType.eStatusFrequency:
               Instructions[m_nInstrIndex] |= (ushort) ((int) EData.eStatusFrequency << (int) EShift.eData | variable.Index);
               break;
            case Variable.EType.eStatusVariable:
               Instructions[m_nInstrIndex] |= (ushort) ((int) EData.eStatusVariable << (int) EShift.eData | variable.Index);
               break;
            case Variable.EType.ecnTestPoint:
               Instructions[m_nInstrIndex] |= (ushort) ((int) EData.ecnTestPoint << (int) EShift.eData | variable.Index);
               break;
            case Variable.EType.ecnTestStability:
               Instructions[m_nInstrIndex] |= (ushort) ((int) EData.ecnTestStability << (int) EShift.eData | variable.Index);
               break;
            case Variable.EType.ecnTestJumpFlag:
               Instructions[m_nInstrIndex] |= (ushort) ((int) EData.ecnTestJumpFlag << (int) EShift.eData | variable.Index);
               break;
            case Variable.EType.ecnTestJumpActive:
               Instructions[m_nInstrIndex] |= (ushort) ((int) EData.ecnTestJumpActive << (int) EShift.eData | variable.Index);
               break;
            case Variable.EType.ecnTestTrend:
               Instructions[m_nInstrIndex] |= (ushort) ((int) EData.ecnTestTrend << (int) EShift.eData | variable.Index);
               break;

         }
      }
      
      /// <summary>
      /// Pulls the operand from memory.
      /// </summary>
      protected override void PullFromMemory()
      {
         // Zero means nothing was pushed; pulling then would use an invalid slot.
         if (m_cMemoryIndex > 0)
         {
            m_cMemoryIndex--;

            // Instruction that puts the first operand on register.
            if (m_nInstrIndex < 0)
            {
               MoveToReg();
            }

            // Puts the operand back on the register.
            Instructions[m_nInstrIndex] &= (ushort) EMask.eAction;
            Instructions[m_nInstrIndex] |= (ushort) ((int) EData.eMemoryLocal << (int) EShift.eData | m_cMemoryIndex);
         }
         else
         {
            throw new IndexOutOfRangeException(Properties.Resources.StackEmpty);
         }
      }
      
      /// <summary>
      /// Pushes the memory.
      /// </summary>
      protected override void PushToMemory()
      {
         // Slot numbers 0 to 15 stay within the six index bits.
         if (m_cMemoryIndex < MAX_MEMORY_CAPACITY)
         {
            IncrInstrIndex();

            // Inserts the operand on the stack.
            Instructions[m_nInstrIndex] = (ushort) ((int) EAction.eMoveRegToMem << (int) EShift.eAction | (int) EData.eMemoryLocal << (int) EShift.eData | m_cMemoryIndex);

            m_cMemoryIndex++;
         }
         else
         {
            throw new IndexOutOfRangeException(Properties.Resources.StackOverflow);
         }
      }

      /// <summary>
      /// Generates the code to move a variable to the register.
      /// </summary>
      protected override void MoveToReg()
      {
         DoAction(EAction.eMoveToReg);
      }
      
      /// <summary>
      /// Generates the code to move registry state to the memory.
      /// </summary>
      protected override void Assign()
      {
         DoAction(EAction.eMoveRegToMem);
      }      

      /// <summary>
      /// Generates the bitwise OR operation code.
      /// </summary>
      protected override void BitwiseOr()
      {
         DoAction(EAction.eBitwiseOr);
      }
      
      /// <summary>
      /// Generates the bitwise XOR operation code.
      /// </summary>
      protected override void BitwiseXor()
      {
         DoAction(EAction.eBitwiseXor);
      }
      
      /// <summary>
      /// Generates the bitwise AND operation code.
      /// </summary>
      protected override void BitwiseAnd()
      {
         DoAction(EAction.eBitwiseAnd);
      }
      
      /// <summary>
      /// Generates the negation operation code.
      /// </summary>
      protected override void Negate()
      {
         DoAction(EAction.eNegation);
      }
      
      /// <summary>
      /// Performs the action.
      /// </summary>
      /// <param name="eAction">The action.</param>
      private void DoAction(EAction eAction)
      {
         IncrInstrIndex();
         // Writes only the action bits; the operand is filled in by the next Visit(Variable) or
         // PullFromMemory.
         Instructions[m_nInstrIndex] = (ushort)((int)eAction << (int)EShift.eAction);
      }
      
      /// <summary>
      /// Increments the index of instruction array.
      /// </summary>
      private void IncrInstrIndex()
      {
         // The last index reached is 12, giving 13 instructions and keeping slot 13 free for the
         // terminator.
         if (m_nInstrIndex < (MAX_INSTRUCTION_NUM-2))
         {
            m_nInstrIndex++;
         }
         else
         {
            throw new IndexOutOfRangeException(Properties.Resources.LongLogicRule);
         }
      }
      #endregion

      #region Private fields.
      private byte m_cMemoryIndex;
      private int m_nInstrIndex;
      #endregion
   }
}
