// Stand-in for the outside PreEmptive.Attributes library (no served package): the usage-tracking
// attribute that marks a feature's start and stop. It records nothing.
namespace PreEmptive.Attributes
{
    using System;

    public enum FeatureEventTypes
    {
        Tick,
        Start,
        Stop
    }

    [AttributeUsage(AttributeTargets.All)]
    public sealed class FeatureAttribute : Attribute
    {
        public FeatureAttribute(string name)
        {
            Name = name;
        }

        public string Name { get; private set; }

        public FeatureEventTypes EventType { get; set; }
    }
}
