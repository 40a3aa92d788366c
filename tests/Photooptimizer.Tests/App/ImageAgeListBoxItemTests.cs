using Photooptimizer.classes;
using Xunit;

namespace Photooptimizer.Tests.App
{
    public class ImageAgeListBoxItemTests
    {
        // The image age popup selects the stored choice by comparing a new item with its list items.
        [Fact]
        public void ItemsAreEqualOnlyForTheSameColourAndEffectMode()
        {
            var stored = new ImageAgeListBoxItem { ColorMode = 2, EffectMode = -1 };

            Assert.True(stored.Equals(new ImageAgeListBoxItem { ColorMode = 2, EffectMode = -1 }));
            Assert.False(stored.Equals(new ImageAgeListBoxItem { ColorMode = 2, EffectMode = 0 }));
            Assert.False(stored.Equals(new ImageAgeListBoxItem { ColorMode = 1, EffectMode = -1 }));
        }
    }
}
