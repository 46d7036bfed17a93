using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// El estado del motor es estático: las pruebas corren de una en una.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Hace de proxy de HttpClient y responde como el servidor de configuración (los ficheros de stubs/servidor), o con
// un error 500 en las rutas que empiezan por fallan; las que empiezan por lentas tardan un segundo en responder.
// Las peticiones https (un túnel CONNECT) fallan, como el segundo servidor.
static class Servidor {
	public static string fallan;
	public static string lentas;

	static Servidor() {
		TcpListener libre = new TcpListener(IPAddress.Loopback, 0);
		libre.Start();
		int puerto = ((IPEndPoint)libre.LocalEndpoint).Port;
		libre.Stop();
		HttpListener escucha = new HttpListener();
		// "+" acepta el Host de cada servidor (config.example...), que llega en las peticiones al proxy.
		escucha.Prefixes.Add("http://+:" + puerto + "/");
		escucha.Start();
		Task.Run(async () => {
			while (true) {
				Atender(await escucha.GetContextAsync());
			}
		});
		HttpClient.DefaultProxy = new WebProxy("http://127.0.0.1:" + puerto);
	}

	static async void Atender(HttpListenerContext contexto) {
		string ruta = contexto.Request.Url.AbsolutePath;
		string fichero = Path.Combine(AppContext.BaseDirectory, "servidor" + ruta);
		if (lentas != null && ruta.StartsWith(lentas)) {
			await Task.Delay(1000);
		}
		if (fallan != null && ruta.StartsWith(fallan)) {
			contexto.Response.StatusCode = 500;
		} else if (File.Exists(fichero)) {
			byte[] contenido = File.ReadAllBytes(fichero);
			contexto.Response.OutputStream.Write(contenido, 0, contenido.Length);
		} else {
			contexto.Response.StatusCode = 404;
		}
		contexto.Response.Close();
	}
}

public class Pruebas : IDisposable {
	readonly List<GameObject> objetos = new List<GameObject>();
	GoogleAnalyticsV4 analytics;

	public Pruebas() {
		Servidor.fallan = null;
		Servidor.lentas = null;
		PlayerPrefs.DeleteAll();
		SceneManager.LoadScene(0);
	}

	public void Dispose() {
		foreach (GameObject objeto in objetos) {
			UnityEngine.Object.Destroy(objeto);
		}
		PlayerPrefs.DeleteAll();
	}

	// Como el ejemplo: el objeto GAv4 con la analítica, luego el objeto del controlador (su Awake corre).
	VisualHipnosisControladorPrincipal Arrancar() {
		GameObject gav4 = new GameObject("GAv4");
		GameObject principal = new GameObject("ControladorPrincipal");
		objetos.Add(gav4);
		objetos.Add(principal);
		analytics = gav4.AddComponent<GoogleAnalyticsV4>();
		return principal.AddComponent<VisualHipnosisControladorPrincipal>();
	}

	// Corre fotogramas hasta que se cumple la condición (15 segundos a lo sumo), y uno más para Update.
	static void CorrerHasta(Func<bool> condicion) {
		Stopwatch reloj = Stopwatch.StartNew();
		while (!condicion() && reloj.Elapsed.TotalSeconds < 15) {
			MonoBehaviour.RunFrame();
			Thread.Sleep(10);
		}
		MonoBehaviour.RunFrame();
	}

	static bool EnEscena1() {
		return SceneManager.GetActiveScene().buildIndex == 1;
	}

	[Fact]
	public void AwakeSiembraLasPreferenciasYCuentaLaSesion() {
		PlayerPrefs.SetInt("SI_numeroSesion", 4);
		PlayerPrefs.SetInt("LEVEL", 7);
		PlayerPrefs.SetInt("control_mensajes_general", 3);

		Arrancar();

		Assert.Equal(5, PlayerPrefs.GetInt("SI_numeroSesion"));
		Assert.Equal(7, PlayerPrefs.GetInt("LEVEL"));
		Assert.Equal(0, PlayerPrefs.GetInt("control_mensajes_general"));
		Assert.Equal(500, PlayerPrefs.GetInt("monedasPorDescarga"));
	}

	[Fact]
	public void LaConfiguracionDelPrimerServidorSeAplicaYSeCargaLaEscena1() {
		Arrancar();
		CorrerHasta(EnEscena1);

		Assert.Equal("1", PlayerPrefs.GetString("file_Server"));
		Assert.Equal("12", PlayerPrefs.GetString("file_VFile"));
		Assert.Equal("3", PlayerPrefs.GetString("file_VApp"));
		Assert.Contains("LogEvent: FicheroDescargado, Servidor_1, version_Fichero_12, 1", analytics.calls);
		Assert.Equal(1, SceneManager.GetActiveScene().buildIndex);
	}

	[Fact]
	public void SiFallanLosDosServidoresSeAvisaDeCadaFalloYSeSigueConLoGuardado() {
		Servidor.fallan = "/";
		Servidor.lentas = "/jfiles/";
		Arrancar();
		CorrerHasta(() => analytics.calls.Count > 0);
		// Mientras el otro servidor aún puede responder, no se sigue.
		Assert.Equal(0, SceneManager.GetActiveScene().buildIndex);
		CorrerHasta(EnEscena1);

		List<string> excepciones = analytics.calls.FindAll(llamada => llamada.StartsWith("LogException: "));
		Assert.Equal(2, excepciones.Count);
		Assert.StartsWith("LogException: 1:", excepciones[0]);
		Assert.StartsWith("LogException: 2:", excepciones[1]);
		Assert.Equal(1, SceneManager.GetActiveScene().buildIndex);
		Assert.Equal("0", PlayerPrefs.GetString("file_Server"));
		Assert.Equal("0", PlayerPrefs.GetString("file_VFile"));
	}

	[Fact]
	public void CadaIconoDescargadoSeVuelveUnSprite() {
		Servidor.fallan = "/jfiles/superillusions/icono_3.png";
		VisualHipnosisControladorPrincipal controlador = Arrancar();
		CorrerHasta(() => controlador.wwwImagen[2] != null && controlador.wwwImagen[2].isDone);

		Assert.True(controlador.imagenCargada[0]);
		Assert.Equal(new Rect(0, 0, 16, 16), controlador.wwwSprite[0].rect);
		Assert.True(controlador.imagenCargada[1]);
		Assert.Equal(new Rect(0, 0, 24, 32), controlador.wwwSprite[1].rect);
		Assert.False(controlador.imagenCargada[2]);
		Assert.Null(controlador.wwwSprite[2]);
		for (int i = 3; i < 9; i++) {
			Assert.Null(controlador.wwwImagen[i]);
			Assert.Null(controlador.wwwSprite[i]);
		}
	}

	[Fact]
	public void AnalizarConfiguradorLeeUnAjustePorLinea() {
		CGUtilidadesGeneral.AnalizarConfigurador("A=1\n\nsin igual\nB=x=y\r\nC=z\r\n");

		Assert.Equal("1", PlayerPrefs.GetString("file_A"));
		Assert.Equal("x=y", PlayerPrefs.GetString("file_B"));
		Assert.Equal("z", PlayerPrefs.GetString("file_C"));
		Assert.False(PlayerPrefs.HasKey("file_sin igual"));
		Assert.False(PlayerPrefs.HasKey("file_"));
	}

	class Receptor : CGUtilidadesGeneral.ILeeFicheroRemoto {
		public readonly List<string> lecturas = new List<string>();

		public void lecturaTerminada(int estado, string texto, int indiceFichero) {
			lecturas.Add(estado + " " + indiceFichero + " " + texto);
		}
	}

	static void Correr(IEnumerator rutina) {
		while (rutina.MoveNext()) {
			Thread.Sleep(10);
		}
	}

	[Fact]
	public void DescargarFicheroAvisaDelTiempoAgotadoYDelError() {
		Servidor.fallan = "/jfiles/";
		Servidor.lentas = "/lento";
		Receptor receptor = new Receptor();
		List<CGUtilidadesGeneral.ILeeFicheroRemoto> callbackList = new List<CGUtilidadesGeneral.ILeeFicheroRemoto> { receptor };

		Correr(CGUtilidadesGeneral.DescargarFichero("http://config.example/lento", 200, callbackList, 7));
		Correr(CGUtilidadesGeneral.DescargarFichero("http://config.example/jfiles/superillusions/system.txt", 6000, callbackList, 8));

		Assert.Equal(2, receptor.lecturas.Count);
		Assert.StartsWith("2 7 ", receptor.lecturas[0]);
		Assert.StartsWith("1 8 500", receptor.lecturas[1]);
	}
}
