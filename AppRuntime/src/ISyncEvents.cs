using System;

namespace App.Runtime
{
    internal interface ISyncEvents
    {
        // a stage's files are stored
        event EventHandler SyncCompleted;
        // the first file of a stage is stored
        event EventHandler StageCompleted;
    }
}
