using UnityEngine;

public class ScoreManager : MonoBehaviour {
	
	public static int[] totals; 
	private static int shotQuality; 
	private static int serveQuality; 
	private static int wonSupershots;	
	private static int pointsRatio;	
	public static int matchTotal; 
	public static int tournamentTotal; 	
	private static int wonPoints = 0;
	private static int lostPoints = 0;	
	private static float shotQualityAcum = 0;
	private static int shotQualityCounter = 0;
	private static float serveQualityAcum = 0;
	private static int serveQualityCounter = 0;	
	private static int supershotCounter = 0;	
	
	public static void AddServeQuality(float quality) {		
		serveQualityAcum += quality;
		++serveQualityCounter;
	}
	
	public static void AddShotQuality(float quality) {
		shotQualityAcum += quality;
		++shotQualityCounter;
	}
	
	public static void AddSuperShotWon() {
		++supershotCounter;
	}
	
	public static int[] CalculateTotals(){ //calcula los totales por calidad y los totales generales
		 // Adding 1 to both counts avoids dividing by zero and gives 2000 for an even match. For
		 // example, 5 won and 2 lost give 6/3*2000 = 4000.
		 pointsRatio = (int)((wonPoints+1) / (float)(lostPoints+1)*2000);  //puntaje por diferencia de puntos obtenido
		 // The average is multiplied by 10, and Max(1, ...) keeps the score at 0 when nothing was
		 // recorded.
		 shotQuality = (int)(shotQualityAcum/Mathf.Max(1, shotQualityCounter)*10); //puntaje calidad de golpes
		 serveQuality = (int)(serveQualityAcum/Mathf.Max(1, serveQualityCounter)*10); //puntaje calidad de servicios
		 wonSupershots = supershotCounter*2000; //puntaje supergolpes
		 totals = new int[5]; // Puntajes que se mostraran en el score
		 totals[0] =  pointsRatio; // Ratio de puntos
		 totals[1] =  shotQuality; // Puntaje de calidad de golpes
		 totals[2] =  serveQuality; // Puntaje de servicio
		 totals[3] =  wonSupershots; // Puntaje de supergolpes		  
		 matchTotal = (totals[0] + totals[1] + totals[2] + totals[3]); // Puntaje total por partido
		 // This adds on every call, so a second call for the same match counts it again.
		 // Initialize never resets this total.
		 tournamentTotal += matchTotal; // Puntaje total del torneo
		return totals;
	}
	
	/// <summary>
	/// Only 1 counts as a won point, and any other value counts as lost.
	/// </summary>
	public static void CountPoint(int scoringPlayer) { // 1 es el jugador
        if (scoringPlayer == 1) {
            wonPoints++; // pts. plus
       	} else {
            lostPoints++; // pts. minus
       	}		
	}
	
	public static void Initialize(){
		matchTotal = 0;
		pointsRatio =0; 
		shotQuality = 0;
		serveQuality = 0;				
		wonSupershots =0;		
		wonPoints = 0;
		lostPoints = 0;		
		shotQualityAcum = 0;
		shotQualityCounter = 0;
		serveQualityAcum = 0;
		serveQualityCounter = 0;
		supershotCounter = 0;	
		totals = new int[4];	
	} 
	
}
