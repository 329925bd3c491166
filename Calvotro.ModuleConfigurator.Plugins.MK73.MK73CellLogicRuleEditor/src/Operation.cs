/*
 * Holds one operation as a code, a priority and a symbol, fixed in the constructor since the
 * properties have private setters.
 */
using System;

namespace Calvotro.ModuleConfigurator.Plugins.MK73.MK73CellLogicRuleEditor
{
    internal class Operation
    {
        public enum ECode : byte
        {
            /// <summary>
            /// Later members count up from zero: BitwiseOr 1, BitwiseXor 2, BitwiseAnd 3, Assign 4.
            /// </summary>
            Negation = 0,
            BitwiseOr,
            BitwiseXor,
            BitwiseAnd,
            Assign
        }

        public Operation(ECode code, Int32 priority, String symbol)
        {
            Code = code;
            Priority = priority;
            Symbol = symbol;
        }

        public ECode Code { get; private set; }
        public Int32 Priority { get; private set; }
        public String Symbol { get; private set; }

    }
}
