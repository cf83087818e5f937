using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each job driven through the example's scenes, as a user types the commands.
public class JobTests
{
    [Fact]
    public void PathHelpersGoUpAFolderAndTakeTheFileName()
    {
        MovieControl movies = new MovieControl();
        Assert.Equal("/a", movies.PreviousFolderPath("/a/b"));
        Assert.Equal("/", movies.PreviousFolderPath("/a"));
        Assert.Equal("/", movies.PreviousFolderPath("/"));
        Assert.Equal("/c.png", new GeneralScript().GetFilenameFromFullPath("/a/b/c.png"));
    }
}
