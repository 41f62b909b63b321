// The program a user starts (placeholder until the phone stand-in is written).
System.Console.WriteLine("GarviRo device");
