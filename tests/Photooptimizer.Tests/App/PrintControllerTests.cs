/*
 * Checks that PrintController.GroupImagesOnPages splits images into pages of a given size in their
 * original order, with the remainder on a short last page.
 */
using System.Collections.Generic;
using Photooptimizer.printing.classes;
using Xunit;
using Uri = Peru.Uri;

namespace Photooptimizer.Tests.App
{
    public class PrintControllerTests
    {
        [Fact]
        public void PagesHoldTheImagesInTheirOrder()
        {
            Uri[] aFiles = { new Uri("a.jpg"), new Uri("b.jpg"), new Uri("c.jpg"), new Uri("d.jpg"), new Uri("e.jpg") };

            List<Uri[]> aPages = PrintController.GroupImagesOnPages(aFiles, 2);

            // Five images at two per page give pages of 2, 2 and 1.
            Assert.Equal(3, aPages.Count);
            Assert.Equal(new[] { aFiles[0], aFiles[1] }, aPages[0]);
            Assert.Equal(new[] { aFiles[4] }, aPages[2]);
            // Sixteen per page is more than the five images, so they all fit on one page.
            Assert.Single(PrintController.GroupImagesOnPages(aFiles, 16));
        }
    }
}
