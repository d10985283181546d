/*
 * Keeps match and tournament scoring state in static fields. AddScore adds to point counts, shot
 * and serve quality sums and a supershot count. CalculateTotalScore turns those into five weighted
 * totals in scoreTotals, sums them into matchTotal and adds that to tournamentTotal. InitGame and
 * ResetScores zero the counters and both totals. InitGame also resets the court and player choices
 * but leaves scoreTotals as it is, while ResetScores replaces it with a new zeroed array.
 */
using UnityEngine;

public class GameManager : MonoBehaviour
{
		/// <summary>
		/// These constants are both the pointType values for AddScore and the indexes into
		/// scoreTotals.
		/// </summary>
		public const int MATCH = 0;
		public const int QUALITY = 2;
		public const int SCORE = 1;
		public const int SERVICE = 3;
		public const int SUPERSHOT = 4;
		public static int currentCourt = 3;
		static float lostPoints;
		public static int matchTotal = 0;
		public static bool globalSoundEnabled = true;
		public static int opponentPlayer = 1;
		public static string opponentPlayerName = "Pepe";
		public static string playerName = "James";
		public static string[] playerNames = {"Steffi","Gabriela","James","Andy", "Umpire"};
		public static int savedGameCourt;
		public static int[] scoreTotals;
		public static int selectedPlayer = 2;
		static float serveQualityAcum;
		static float serveQualityCounter = 0;
		static float shotQualityAcum;
		static float shotQualityCounter = 0;
		static int supershotCounter = 0;
		public static bool showedInitialMessage = false;
		public static int tournamentTotal = 0;
		static float wonPoints;
		public static bool wonMatch = true;
		public static bool showedSplash = false;
		public enum courts { RedGravel = 3 };

		public static void AddScore (int pointType, float param)
		{
				switch (pointType) {
						case SCORE:
								// For SCORE, param 1 counts a won point and param 2 a lost point;
								// any other value is ignored.
								if (param == 1)
										wonPoints++;
								if (param == 2)
										lostPoints++;
								break;
			
						case QUALITY:
								shotQualityAcum += param;
								shotQualityCounter++;
								break;

						case SERVICE:
								serveQualityAcum += param;
								serveQualityCounter++;
								break;

						case SUPERSHOT:
								supershotCounter++;
								break;
				}
		}

		public static void CalculateTotalScore ()
		{
				// These guards prevent division by zero and write back into the counters. With no
				// points at all, both counts become 1, so the ratio is 0.5 and gives 2500. With 3
				// won and 0 lost, lostPoints becomes 1, giving 3/4 and 3750.
				if (wonPoints == 0 && lostPoints == 0)
					wonPoints = 1;

				if (lostPoints == 0) 
					lostPoints = 1;
				
				if(shotQualityCounter == 0)
					shotQualityCounter = 1;

				if(serveQualityCounter == 0)
					serveQualityCounter = 1;

				float normalizedWonPoints = wonPoints / (wonPoints + lostPoints);
				float normalizedShotQuality = shotQualityAcum / shotQualityCounter;
				float normalizedServeQuality = serveQualityAcum / serveQualityCounter;

				if(scoreTotals == null)
				{
					scoreTotals = new int[5];
				}

				// A won match is worth 2000 per court number, so court 3 gives 6000.
				scoreTotals[MATCH] = (wonMatch) ? currentCourt * 2000:0;
				scoreTotals[SCORE] = (int) (normalizedWonPoints * 5000);
				scoreTotals[QUALITY] = (int) (normalizedShotQuality * 6000);
				scoreTotals[SERVICE] = (int) (normalizedServeQuality * 4000);
				scoreTotals[SUPERSHOT] = supershotCounter * 2000;

				matchTotal = 0; 
				foreach(int t in scoreTotals)
					matchTotal += t;

				// tournamentTotal grows on every call, so each call adds another match to it.
				tournamentTotal += matchTotal;
		}

		public static void InitGame ()
		{
				print ("initgame " + Time.time);
				currentCourt = 1;
				selectedPlayer = 1;
				opponentPlayer = 1;
				wonMatch = true;
				matchTotal = 0;
				tournamentTotal = 0;
				wonPoints = 0;
				lostPoints = 0;
				shotQualityAcum = 0;
				shotQualityCounter = 0;
				serveQualityAcum = 0;
				serveQualityCounter = 0;
				supershotCounter = 0;
				savedGameCourt = 0;
		}

		public static void ResetScores ()
		{
				scoreTotals = new int[5];
				matchTotal = 0;
				tournamentTotal = 0;
				wonPoints = 0;
				lostPoints = 0;
				shotQualityAcum = 0;
				shotQualityCounter = 0;
				serveQualityAcum = 0;
				serveQualityCounter = 0;
				supershotCounter = 0;		
		}
		
		void Start ()
		{
		}
}
