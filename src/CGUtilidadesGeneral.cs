using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public static class CGUtilidadesGeneral {

	public interface ILeeFicheroRemoto {
		void lecturaTerminada(int estado, string texto, int indiceFichero);
	}

	// estado 0: descargado (texto es el fichero); 1: error de la descarga (texto es el error); 2: tiempo agotado.
	public static IEnumerator DescargarFichero(string url, int timeOut, List<ILeeFicheroRemoto> callbackList, int indiceFichero) {
		WWW www = new WWW(url);
		float limite = Time.realtimeSinceStartup + timeOut / 1000f;
		while (!www.isDone && Time.realtimeSinceStartup < limite) {
			yield return null;
		}

		int estado = 0;
		string texto;
		if (!www.isDone) {
			estado = 2;
			texto = "Tiempo agotado (" + timeOut + " ms): " + url;
		} else if (www.error != null) {
			estado = 1;
			texto = www.error;
		} else {
			texto = www.text;
		}
		foreach (ILeeFicheroRemoto callback in callbackList) {
			callback.lecturaTerminada(estado, texto, indiceFichero);
		}
	}

	// Una línea por ajuste, "Nombre=valor", partida en el primer '='; se guarda como la preferencia "file_" + Nombre.
	public static void AnalizarConfigurador(string texto) {
		foreach (string linea in texto.Split('\n')) {
			string ajuste = linea.TrimEnd('\r');
			int igual = ajuste.IndexOf('=');
			if (igual < 0) {
				continue;
			}
			PlayerPrefs.SetString("file_" + ajuste.Substring(0, igual), ajuste.Substring(igual + 1));
		}
	}
}
