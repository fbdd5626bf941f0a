using System;

// Reads the commands, one a line, and prints what the panel shows after each.
public static class Program
{
	public static void Main()
	{
		Scene scene = new Scene();
		string line;
		while ((line = Console.ReadLine()) != null)
		{
			string shown = scene.Run(line);
			if (shown != null)
			{
				Console.WriteLine(shown);
			}
		}
	}
}
