/*
 * Node that applies sine or cosine to its operand and recomputes both on every Calc call. The
 * parser builds it for a SIN or COS prefix. Math.Sin and Math.Cos read the operand in radians, so
 * SIN(T) over T from 0 to 2π traces one full wave.
 */
using System;

namespace Calvotro.ModuleConfigurator.Plugins.Common.TestSignalGenerator
{
    // функция:
    //      SIN(Operand)
    internal class Function : Node
    {
        private readonly FunctionType functionType;
        private readonly Node operand;

        public Function(FunctionType functionType, Node operand)
        {
            this.functionType = functionType;
            this.operand = operand;
        }

        public override double Calc(double param)
        {
            switch (functionType)
            {
                case FunctionType.ftSin:
                    return Math.Sin(operand.Calc(param));

                case FunctionType.ftCos:
                    return Math.Cos(operand.Calc(param));
                default:
                    throw new Exception("Unknown function type");
            }
        }

        public enum FunctionType
        {
            ftSin,
            ftCos
        }
    }
}
