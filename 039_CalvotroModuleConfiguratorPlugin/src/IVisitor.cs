namespace Calvotro.ModuleConfigurator.Plugins.MK73.MK73CellLogicRuleEditor
{
    /// <summary>
    /// Walks the expression tree; each node calls the overload that matches its own type.
    /// </summary>
    public interface IVisitor
    {
        void Visit(UnaryExpression expression);
        void Visit(BinaryExpression expression);
        void Visit(Variable variable);
    }
}
