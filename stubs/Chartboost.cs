// Stand-in for the Chartboost ad SDK (ChartboostSDK), which can't be had here: it shows no ad, it writes one
// line saying that an interstitial was shown at the location.
using System;

namespace ChartboostSDK {

	public class CBLocation {
		public static readonly CBLocation HomeScreen = new CBLocation("Home Screen");
		private readonly string name;

		private CBLocation(string name) {
			this.name = name;
		}

		public override string ToString() {
			return name;
		}
	}

	public static class Chartboost {
		public static void showInterstitial(CBLocation location) {
			Console.WriteLine("Chartboost: interstitial shown at " + location);
		}
	}
}
