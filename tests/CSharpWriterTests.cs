using System.IO;
using MidaTec;
using Xunit;

public class CSharpWriterTests
{
	[Fact]
	public void LastLineWrittenCountsEmbeddedNewlines()
	{
		string file = Path.GetTempFileName();
		var writer = new CSharpWriter(file);
		writer.WriteLine("class A {");
		writer.WriteLine("int a;\nint b;");
		writer.WriteLine(null);
		Assert.Equal(3, writer.LastLineWritten);
		writer.Close();
		Assert.Equal("class A {\nint a;\nint b;\n", File.ReadAllText(file));
		File.Delete(file);
	}
}
