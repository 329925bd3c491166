/*
 * Double dispatch over a logic rule's expression tree: unary, binary and variable nodes.
 */
namespace Calvotro.ModuleConfigurator.Plugins.DT400CellLogicRuleEditor
{
    public interface IVisitor
    {
        void Visit(UnaryExpression expression);
        void Visit(BinaryExpression expression);
        void Visit(Variable variable);
    }
}
