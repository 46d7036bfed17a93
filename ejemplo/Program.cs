// El ejemplo hace de motor con la primera escena del juego: crea sus objetos y corre fotogramas, unos 60 por
// segundo, hasta que la escena 1 está activa y han terminado las descargas de los iconos (15 segundos a lo sumo).
using System;
using System.Diagnostics;
using System.Threading;
using UnityEngine;
using UnityEngine.SceneManagement;

new GameObject("GAv4").AddComponent<GoogleAnalyticsV4>();
VisualHipnosisControladorPrincipal controlador = new GameObject("ControladorPrincipal").AddComponent<VisualHipnosisControladorPrincipal>();

Stopwatch reloj = Stopwatch.StartNew();
while (!Terminado(controlador) && reloj.Elapsed.TotalSeconds < 15) {
	MonoBehaviour.RunFrame();
	Thread.Sleep(16);
}
// Un fotograma más, para que Update convierta el último icono descargado.
MonoBehaviour.RunFrame();

for (int i = 0; i < 9; i++) {
	Sprite sprite = controlador.wwwSprite[i];
	Console.WriteLine("Icono " + (i + 1) + ": " + PlayerPrefs.GetString("file_UrlMiniIconoImagen_" + (i + 1)) + " -> "
		+ (controlador.imagenCargada[i] ? "sprite de " + sprite.rect.width + "x" + sprite.rect.height : "sin sprite"));
}
Console.WriteLine("Escena activa: " + SceneManager.GetActiveScene().buildIndex);
Console.WriteLine("SI_numeroSesion: " + PlayerPrefs.GetInt("SI_numeroSesion"));
Console.WriteLine("file_Server: " + PlayerPrefs.GetString("file_Server"));
Console.WriteLine("file_VFile: " + PlayerPrefs.GetString("file_VFile"));
// Unity guarda las preferencias al salir.
PlayerPrefs.Save();

// La escena 1 está activa y cada icono cuya URL no es "null" ha terminado de descargarse.
static bool Terminado(VisualHipnosisControladorPrincipal controlador) {
	if (SceneManager.GetActiveScene().buildIndex != 1) {
		return false;
	}
	for (int i = 0; i < 9; i++) {
		WWW www = controlador.wwwImagen[i];
		if (PlayerPrefs.GetString("file_UrlMiniIconoImagen_" + (i + 1)) != "null" && (www == null || !www.isDone)) {
			return false;
		}
	}
	return true;
}
