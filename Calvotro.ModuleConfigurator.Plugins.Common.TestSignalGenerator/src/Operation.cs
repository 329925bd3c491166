/*
 * Binary arithmetic node built by the parser's +, -, * and / splits. Calc evaluates the left
 * subtree before the right and combines them as doubles. The parser makes chains left-associative,
 * so A-B-C is stored as (A-B)-C.
 */
using System;

namespace Calvotro.ModuleConfigurator.Plugins.Common.TestSignalGenerator
{
    // Операция:
    //     Left + Right
    //     Left - Right
    //     Left * Right
    //     Left / Right
    internal class Operation : Node
    {
        private readonly Node left;
        private readonly OperationType operationType;
        private readonly Node right;

        public Operation(OperationType operationType, Node left, Node right)
        {
            this.operationType = operationType;
            this.left = left;
            this.right = right;
        }

        public override double Calc(double param)
        {
            switch (operationType)
            {
                case OperationType.otPlus:
                    return left.Calc(param) + right.Calc(param);

                case OperationType.otMinus:
                    return left.Calc(param) - right.Calc(param);

                case OperationType.otMultiplier:
                    return left.Calc(param) * right.Calc(param);

                case OperationType.otDivider:
                    // Division is done in doubles, so a zero divisor gives no exception: 1/0 is
                    // positive infinity and 0/0 is NaN.
                    return left.Calc(param) / right.Calc(param);
                default:
                    throw new Exception("Unknown operation");
            }
        }

        public enum OperationType
        {
            otPlus,
            otMinus,
            otMultiplier,
            otDivider
        }
    }
}
