using System;
using System.Linq;
using Calvotro.ModuleConfigurator.Plugins.DT400CellLogicRuleEditor;
using com.calitha.goldparser;
using Xunit;
using Resources = Calvotro.ModuleConfigurator.Plugins.DT400CellLogicRuleEditor.Properties.Resources;

namespace Calvotro.ModuleConfigurator.Tests.Plugins
{
    public class LogicRuleTests
    {
        [Theory]
        [InlineData("sysGL.1 & sysER.2 | cnTP.3 ^ cnST.1", "sysGL.1 & sysER.2 | cnTP.3 ^ cnST.1")]
        [InlineData("sysGL.1 | sysER.2 & cnTP.3", "sysER.2 & cnTP.3 | sysGL.1")]
        [InlineData("!(sysGL.1 & sysER.2) ^ cnTP.3", "!(sysGL.1 & sysER.2) ^ cnTP.3")]
        [InlineData("(sysGL.1 | sysER.2) & (sysWR.3 | memPC.4) & (cnTP.1 | cnST.2)", "(sysGL.1 | sysER.2) & (sysWR.3 | memPC.4) & (cnTP.1 | cnST.2)")]
        [InlineData("sysGL.1 -> memCY.1 -> memGL.2", "sysGL.1 -> memCY.1 -> memGL.2")]
        [InlineData("((sysGL.1 -> memCY.1) | sysER.2) & (sysWR.3 | memPC.4)", "((sysGL.1 -> memCY.1) | sysER.2) & (sysWR.3 | memPC.4)")]
        public void ARuleCompilesAndDecompilesBack(string rule, string decompiled)
        {
            var generator = new InstructionCodeGen();
            new LogicRuleParser("Resources", "LogicRule").Parse(rule).Accept(generator);
            generator.Instructions[generator.InstrNum] = 0xF800;

            var decompiler = new Decompiler();
            decompiler.Decompile(generator.Instructions);

            Assert.Equal(decompiled, decompiler.Formula);
        }

        /// <summary>
        /// Positions are zero-based character offsets. In "sysGL.1 # sysER.2", the `#` is at index
        /// 8, after seven characters and a space.
        /// </summary>
        [Theory]
        [InlineData("sysGL.1 # sysER.2", "#", 8)]
        [InlineData("sysGL.1 | memGL.64", "memGL.64", 10)]
        [InlineData("sysGL.1 -> (memPC.2)", "memPC.2", 12)]
        public void WhatTheInstructionsCannotHoldIsATokenErrorAtItsPosition(string rule, string token, int position)
        {
            // A token error stops parsing, so Parse returns null and the parse error handler is
            // never called.
            var (expression, tokenError, parseError) = Parse(rule);

            Assert.Null(expression);
            Assert.Null(parseError);
            Assert.Equal(token, tokenError.Text);
            Assert.Equal(position, tokenError.Location.Position);
        }

        [Fact]
        public void AMissingOperandIsAParseErrorAtTheEnd()
        {
            // The input is 11 characters long, so position 11 is the end of input, where the
            // missing operand should be.
            var (expression, tokenError, parseError) = Parse("(sysGL.1 | ");

            Assert.Null(expression);
            Assert.Null(tokenError);
            Assert.Equal(11, parseError.Location.Position);
        }

        [Fact]
        public void OnlyAVariableCanTakeAnAssignment()
        {
            // The parser accepts a parenthesised expression after `->`. Only code generation
            // rejects it.
            var expression = Parse("sysGL.1 -> (sysER.1 | sysER.2)").expression;

            var error = Assert.Throws<ArgumentException>(() => expression.Accept(new InstructionCodeGen()));
            Assert.Equal(Resources.AssignError, error.Message);
        }

        [Fact]
        public void ARuleLongerThanTheProgramIsRefused()
        {
            // The rule is fourteen variables joined by `|`. It parses, and the refusal comes from
            // code generation as an IndexOutOfRangeException carrying the LongLogicRule text.
            var expression = Parse(string.Join(" | ", Enumerable.Range(1, 14).Select(i => "sysGL." + i))).expression;

            var error = Assert.Throws<IndexOutOfRangeException>(() => expression.Accept(new InstructionCodeGen()));
            Assert.Equal(Resources.LongLogicRule, error.Message);
        }

        /// <summary>
        /// Each handler overwrites its local, so if several errors are reported, the last one is
        /// returned. The handlers must be set before Parse runs.
        /// </summary>
        private static (Expression expression, TerminalToken tokenError, TerminalToken parseError) Parse(string rule)
        {
            TerminalToken tokenError = null, parseError = null;
            var parser = new LogicRuleParser("Resources", "LogicRule");
            parser.SetTokenErrorHandler((p, e) => tokenError = e.Token);
            parser.SetParseErrorHandler((p, e) => parseError = e.UnexpectedToken);
            return (parser.Parse(rule), tokenError, parseError);
        }
    }
}
