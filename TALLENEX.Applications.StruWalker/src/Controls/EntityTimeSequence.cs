/*
 * Groups a list of entities with the start and end times of their fade-in.
 */
using System;
using System.Collections.Generic;

namespace TALLENEX.Applications.StruWalker.Controls
{
    public struct EntityTimeSequence
    {
        public TimeSpan StartFadeInTime;
        public TimeSpan EndFadeInTime;

        public List<Entity> SequenceEntities;
    }
}
