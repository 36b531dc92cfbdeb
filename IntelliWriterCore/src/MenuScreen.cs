/*
 * Declares a screen type on LayeredScreen with no members of its own.
 */
using VellaVia.Core;

namespace IntelliWriter.Core
{
    public class MenuScreen : LayeredScreen
    {

    }
}
