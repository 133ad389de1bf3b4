/*
 * Holds a list of integer achievement ids, created empty with each instance.
 */
using System.Collections.Generic;

namespace Assets.Scripts.NetworkClasses
{
    public class AchievmentList
    {
        public List<int> AchievmentIds = new List<int>();
    }
}
