using System;

namespace REPOGambling.Example
{
    /// <summary>
    /// Starts the shop with the plug-in loaded, then reads the player's actions from standard input,
    /// one a line, and prints the run's currency after each.
    /// </summary>
    public static class Program
    {
        public static void Main(string[] args)
        {
            var shop = Shop.Start(ShopOptions.Parse(args));
            Console.WriteLine("Actions: slot, up, down, wheel, wait <seconds>");
            string? line;
            while ((line = Console.ReadLine()) != null)
            {
                if (line.Trim().Length == 0)
                {
                    continue;
                }
                shop.Act(line.Trim());
                Console.WriteLine($"Currency: {SemiFunc.StatGetRunCurrency()}K");
            }
        }
    }
}
