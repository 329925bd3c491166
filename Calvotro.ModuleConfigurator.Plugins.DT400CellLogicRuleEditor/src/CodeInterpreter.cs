namespace Calvotro.ModuleConfigurator.Plugins.DT400CellLogicRuleEditor
{
   /// <summary>
   /// Defines the interface of both binary code decompiler and binary code generator.
   /// </summary>
   internal abstract class CodeInterpreter
   {
      #region Constants.
      /// <summary>
      /// Maximum number of instructions in DT400.
      /// </summary>
      public const int MAX_INSTRUCTION_NUM = 14;

      /// <summary>
      /// Maximum size of local memory on DT400.
      /// </summary>
      public const int MAX_MEMORY_CAPACITY = 16;
      #endregion
      
      #region Information enumerated types.
      /// <summary>
      /// Information about the action to perform.
      /// </summary>
      public enum EAction : byte
      {
         /// <summary>
         /// Instruction is empty.
         /// </summary>
         eNoAction = 0x00,
         
         /// <summary>
         /// Ends the instruction.
         /// </summary>
         eEndOperation = 0x1F,

         /// <summary>
         ///  Transfer to register.
         /// </summary>
         eMoveToReg = 0x01,
         
         /// <summary>
         /// Transfer variable in register to memory.
         /// </summary>
         eMoveRegToMem = 0x02,

         /// <summary>
         /// A negation action.
         /// </summary>
         eNegation = 0x04,
         
         /// <summary>
         /// Bitwise OR between variable in register and value on memory.
         /// </summary>
         eBitwiseOr = 0x05,
         
         /// <summary>
         /// Bitwise AND between variable in register and value on memory.
         /// </summary>
         eBitwiseAnd = 0x06,
         
         /// <summary>
         /// Bitwise XOR between variable in register and value on memory.
         /// </summary>
         eBitwiseXor = 0x07
      }

      /// <summary>
      /// Identifies the type of variables that can be used for computation purposes inside the logic rule.
      /// </summary>
      public enum EData : byte
      {
         /// <summary>
         /// No variable.
         /// </summary>
         eNoData = 0,
         
         /// <summary>
         /// The System Global Status Flag.
         /// </summary>
         eSysStatusGlobal,
         
         /// <summary>
         /// The System Error Flag.
         /// </summary>
         eSysStatusError,
         
         /// <summary>
         /// The System Warning Flag.
         /// </summary>
         eSysStatusWarning,
         
         /// <summary>
         /// The PCOM Flag.
         /// </summary>
         eMemorySetPC,
         
         /// <summary>
         /// A Global variable.
         /// </summary>
         eMemoryGlobal,
         
         /// <summary>
         /// A Cycle variable.
         /// </summary>
         eMemoryCycle,

         /// <summary>
         /// Variable on Stack. Only read action.
         /// </summary>
         eMemoryLocal,

         /// <summary>
         /// These continue the numbering from 8 to 14, all within the five data bits.
         /// </summary>
         eStatusFrequency,
         eStatusVariable,
         ecnTestPoint,
         ecnTestStability,
         ecnTestJumpFlag,
         ecnTestJumpActive,
         ecnTestTrend
      }
      
      /// <summary>
      /// Defines the masks to be used in the description byte array to get the action type, data and index to data.
      /// </summary>
      /// <remarks>
      /// Each instruction of the decompiler is composed of an action, a data, and a index.
      /// </remarks>
      public enum EMask
      {
         /// <summary>
         /// Bits of the instruction that identify the action type.
         /// </summary>
         eAction = 0xF800,
         
         /// <summary>
         /// Bits of the instruction that identify the variable type.
         /// </summary>
         eData = 0x07C0,
         
         /// <summary>
         /// Bits of the instruction that identify the variable index.
         /// </summary>
         eIndex = 0x003F,
      }

      /// <summary>
      /// Defines the shift of mask to produce the value.
      /// </summary>
      public enum EShift
      {
         /// <summary>
         /// Shift value for action mask that will return a standalone action value in binary code.
         /// </summary>
         eAction = 11,

         /// <summary>
         /// Shift value for variable mask that will return a standalone variable value in binary code.
         /// </summary>
         eData = 6,

         /// <summary>
         /// No shift is necessary for variable index value.
         /// </summary>
         eIndex = 0
      }
      #endregion
      
      #region Methods

      /// <summary>
      /// Handles Pull from memory.
      /// </summary>
      protected abstract void PullFromMemory();
      
      /// <summary>
      /// Pushes to the memory.
      /// </summary>
      protected abstract void PushToMemory();
      
      /// <summary>
      /// Moves to register.
      /// </summary>
      protected abstract void MoveToReg();
      
      /// <summary>
      /// Assigns a value to a variable.
      /// </summary>
      protected abstract void Assign();
      
      /// <summary>
      /// Bitwises the or.
      /// </summary>
      protected abstract void BitwiseOr();
      
      /// <summary>
      /// Bitwises the xor.
      /// </summary>
      protected abstract void BitwiseXor();
      
      /// <summary>
      /// Bitwises the and.
      /// </summary>
      protected abstract void BitwiseAnd();
      
      /// <summary>
      /// Negates this instance.
      /// </summary>
      protected abstract void Negate();      
      #endregion
   }
}
