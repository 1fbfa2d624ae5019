namespace FenmeBex.Configurator
{
    /// <summary>
    /// Raised by a property page when its IsDirty state changes.
    /// </summary>
    public delegate void PageChangedEvent(global::Configurator.PropertyPage page);
}
