namespace DorreNo
{
    /// <summary>
    /// The interface YaskawaControlsClass is exposed under; nothing calls a member through it, so
    /// it declares none.
    /// </summary>
    public interface iInterface
    {
    }
}
