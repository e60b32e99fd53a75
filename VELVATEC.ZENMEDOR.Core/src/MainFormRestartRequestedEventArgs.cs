/*
 * Declares a restart-request handler that receives only a requiresFullRestart flag and no sender.
 */
namespace VELVATEC.ZENMEDOR.Core
{
    public delegate void MainFormRestartRequestedEventHandler(bool requiresFullRestart);
}
