namespace Calvotro.ModuleConfigurator.ConfigurationFirmwareVersionsComparer
{
    /// <summary>
    /// Operator for compare
    /// <para> Lte - Less Than Equal </para>
    /// <para> Lt - Less Than </para>
    /// <para> Gte - Greater Than Equal </para>
    /// <para> Gt - Greater Than </para>
    /// </summary>
    public enum CompareOperator
    {
        /// <summary>
        /// The numeric values are explicit; keep them stable if they are stored or compared as
        /// numbers.
        /// </summary>
        Lte = 0,
        Lt = 1,
        Gte = 2,
        Gt = 3
    }
}
