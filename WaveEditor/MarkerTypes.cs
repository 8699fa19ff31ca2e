/*
 * Enumerates marker edits (added, moved, deleted) and the two marker kinds.
 */
using System.Windows.Forms;

namespace WaveEditor {
    public enum MarkerChangeType {
        mcAdded,
        mcMoved,
        mcDeleted
    }

    public enum MarkerType {
        mtNormal,
        mtMoving
    }    
}
