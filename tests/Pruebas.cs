using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// El estado del motor es estático: las pruebas corren de una en una.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Hace de proxy de HttpClient y de servidor de configuración, solo por https: abre cada túnel CONNECT con un
// certificado de config.example, en el que el usuario confía mientras corren las pruebas, y responde con los ficheros
// de stubs/servidor, o con un error 500 en las rutas que empiezan por fallan; las que empiezan por lentas tardan un
// segundo en responder. Con otro nombre (el segundo servidor) el certificado no vale y la petición falla; las
// peticiones http se cierran sin respuesta.
static class Servidor {
	public static string fallan;
	public static string lentas;
	static readonly X509Certificate2 certificado;

	static Servidor() {
		CertificateRequest peticion = new CertificateRequest("CN=config.example", RSA.Create(2048), HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
		SubjectAlternativeNameBuilder nombres = new SubjectAlternativeNameBuilder();
		nombres.AddDnsName("config.example");
		peticion.CertificateExtensions.Add(nombres.Build());
		certificado = peticion.CreateSelfSigned(DateTimeOffset.Now.AddDays(-1), DateTimeOffset.Now.AddDays(1));
		X509Certificate2 publico = X509CertificateLoader.LoadCertificate(certificado.Export(X509ContentType.Cert));
		Confiar(publico, true);
		AppDomain.CurrentDomain.ProcessExit += (emisor, evento) => Confiar(publico, false);
		TcpListener escucha = new TcpListener(IPAddress.Loopback, 0);
		escucha.Start();
		Task.Run(async () => {
			while (true) {
				Atender(await escucha.AcceptTcpClientAsync());
			}
		});
		HttpClient.DefaultProxy = new WebProxy("http://127.0.0.1:" + ((IPEndPoint)escucha.LocalEndpoint).Port);
	}

	static void Confiar(X509Certificate2 publico, bool confiar) {
		using (X509Store raices = new X509Store(StoreName.Root, StoreLocation.CurrentUser)) {
			raices.Open(OpenFlags.ReadWrite);
			if (confiar) {
				raices.Add(publico);
			} else {
				raices.Remove(publico);
			}
		}
	}

	static async void Atender(TcpClient cliente) {
		try {
			NetworkStream red = cliente.GetStream();
			if (!(await LeerPeticion(red)).StartsWith("CONNECT ")) {
				return;
			}
			await red.WriteAsync(Encoding.ASCII.GetBytes("HTTP/1.1 200 OK\r\n\r\n"));
			SslStream tls = new SslStream(red);
			await tls.AuthenticateAsServerAsync(certificado);
			// "GET /ruta?consulta HTTP/1.1"
			string ruta = (await LeerPeticion(tls)).Split(' ', '?')[1];
			string fichero = Path.Combine(AppContext.BaseDirectory, "servidor" + ruta);
			if (lentas != null && ruta.StartsWith(lentas)) {
				await Task.Delay(1000);
			}
			HttpStatusCode codigo = HttpStatusCode.OK;
			byte[] contenido = new byte[0];
			if (fallan != null && ruta.StartsWith(fallan)) {
				codigo = HttpStatusCode.InternalServerError;
			} else if (File.Exists(fichero)) {
				contenido = File.ReadAllBytes(fichero);
			} else {
				codigo = HttpStatusCode.NotFound;
			}
			await tls.WriteAsync(Encoding.ASCII.GetBytes("HTTP/1.1 " + (int)codigo + " " + codigo + "\r\nContent-Length: " + contenido.Length + "\r\nConnection: close\r\n\r\n"));
			await tls.WriteAsync(contenido);
		} catch (Exception) {
			// El cliente rechazó el certificado o cerró la conexión.
		} finally {
			cliente.Close();
		}
	}

	// Lee la cabecera de una petición, hasta la línea en blanco, y devuelve su primera línea.
	static async Task<string> LeerPeticion(Stream flujo) {
		StreamReader lector = new StreamReader(flujo, Encoding.ASCII);
		string primera = await lector.ReadLineAsync();
		for (string linea = primera; !string.IsNullOrEmpty(linea); linea = await lector.ReadLineAsync()) { }
		return primera ?? "";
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
		// El servidor de pruebas solo responde por https: pedida por http, la configuración no llegaría.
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

		Correr(CGUtilidadesGeneral.DescargarFichero("https://config.example/lento", 200, callbackList, 7));
		Correr(CGUtilidadesGeneral.DescargarFichero("https://config.example/jfiles/superillusions/system.txt", 6000, callbackList, 8));

		Assert.Equal(2, receptor.lecturas.Count);
		Assert.StartsWith("2 7 ", receptor.lecturas[0]);
		Assert.StartsWith("1 8 500", receptor.lecturas[1]);
	}
}
