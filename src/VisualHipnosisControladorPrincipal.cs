/*
 * Bootstraps the app: on Awake the persistent controller writes a default for each missing
 * PlayerPrefs key listed below, bumps a session counter and requests the same remote configuration
 * text from two sources at once. Both requests report back through lecturaTerminada, where
 * ficheroCargado, guarded by a lock, makes the first successful result win: it is parsed into
 * PlayerPrefs, logged to analytics, and the scene at build index 1 is loaded. If both requests
 * fail, that scene still loads, using the stored or default settings. In either case
 * DescargarSpritesInternet then fetches up to nine icon images one after another, and Update turns
 * each finished download into a Sprite held in the public arrays.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Implements ILeeFicheroRemoto so that CGUtilidadesGeneral.DescargarFichero can hand each
/// download's outcome to lecturaTerminada, tagged with the index given when the request was
/// started.
/// </summary>
public class VisualHipnosisControladorPrincipal : MonoBehaviour, CGUtilidadesGeneral.ILeeFicheroRemoto {
	/// <summary>
	/// Looked up by name inside lecturaTerminada on each call rather than cached in Awake.
	/// </summary>
	GoogleAnalyticsV4 googleAnalytics;

	/// <summary>
	/// The three arrays run in parallel: slot i belongs to the keys ending in i+1, so slot 0 pairs
	/// with file_UrlMiniIconoImagen_1. A slot whose URL is the string "null" never gets a request
	/// and stays null.
	/// </summary>
	public WWW [] wwwImagen = new WWW[9];
	/// <summary>
	/// Filled by Update once the matching request has finished without error.
	/// </summary>
	public Sprite [] wwwSprite = new Sprite[9];
	/// <summary>
	/// Set in Update right after the sprite is built, so each sprite is created only once.
	/// </summary>
	public bool [] imagenCargada = new bool[9];

    /// <summary>
    /// Serialises the two download callbacks, so reading and updating ficheroCargado happen as one
    /// step.
    /// </summary>
    private readonly object lock_ = new object();
    /// <summary>
    /// Download state: -1 means no result has arrived yet, 0 means a download succeeded, and any
    /// other value is the error state of a first failed attempt.
    /// </summary>
    private int ficheroCargado = -1;

	// Use this for initialization
	void Start () {	}

	/// <summary>
	/// Nearly every default below is written only when its key is missing. Values saved in earlier
	/// sessions, or written by the parsed configuration, therefore survive a relaunch. The
	/// unconditional Set calls are reset on every launch.
	/// </summary>
	void Awake() {
        // Keeps the object alive across SceneManager.LoadScene(1). That lets the sprite coroutine
        // started on it, and the Update polling, continue after the scene change.
        DontDestroyOnLoad (this);
        
        // file_Server and file_VFile are read back as strings when the successful download is
        // logged, so they need these "0" defaults.
        if (!PlayerPrefs.HasKey ("file_VApp")) {
            PlayerPrefs.SetString("file_VApp", "0");
        }
        if (!PlayerPrefs.HasKey("file_VFile"))
        {
            PlayerPrefs.SetString("file_VFile","0");
        }
        if (!PlayerPrefs.HasKey("file_Server"))
        {
            PlayerPrefs.SetString("file_Server", "0");
        }

        if (!PlayerPrefs.HasKey("tituloJuego"))
        {
            PlayerPrefs.SetString("tituloJuego", "SUPER ILLUSIONS");
        }

        // Sound flags are stored as ints (1 = on), unlike the string-valued file_* keys. Readers
        // must use the Get method that matches how each key was stored.
        if (!PlayerPrefs.HasKey("pg_reproducirMusica"))
        {
            PlayerPrefs.SetInt("pg_reproducirMusica", 1);
        }
        if (!PlayerPrefs.HasKey("pg_reproducirAudio"))
        {
            PlayerPrefs.SetInt("pg_reproducirAudio", 1);
        }

        if (!PlayerPrefs.HasKey("haCompartido"))
        {
            PlayerPrefs.SetInt("haCompartido", 0);
        }
        // Coin amounts and counters are stored as ints, with nonzero starting amounts only for
        // these three keys and monedasFactor.
        if (!PlayerPrefs.HasKey("monedasPorCompartir"))
        {
            PlayerPrefs.SetInt("monedasPorCompartir", 200);
        }
        if (!PlayerPrefs.HasKey("monedasPorVideo"))
        {
            PlayerPrefs.SetInt("monedasPorVideo", 10);
        }
        if (!PlayerPrefs.HasKey("monedasPorDescarga"))
        {
            PlayerPrefs.SetInt("monedasPorDescarga", 500);
        }
        
        if (!PlayerPrefs.HasKey("monedasFactor"))
        {
            PlayerPrefs.SetInt("monedasFactor", 10);
        }
        if (!PlayerPrefs.HasKey("monedasTotales"))
        {
            PlayerPrefs.SetInt("monedasTotales", 0);
        }
        if (!PlayerPrefs.HasKey("monedasMinijuego"))
        {
            PlayerPrefs.SetInt("monedasMinijuego", 0);
        }
        if (!PlayerPrefs.HasKey("monedasConseguidas"))
        {
            PlayerPrefs.SetInt("monedasConseguidas", 0);
        }

        if (!PlayerPrefs.HasKey("encuestaRealizada"))
        {
            PlayerPrefs.SetInt("encuestaRealizada", 0);
        }

        // These two numeric-looking values are stored as strings, so readers have to parse them.
        if (!PlayerPrefs.HasKey("mostrarEncuesta"))
        {
            PlayerPrefs.SetString("mostrarEncuesta", "1");
        }
        if (!PlayerPrefs.HasKey("numero_partidas_anuncios_minijuego"))
        {
            PlayerPrefs.SetString("numero_partidas_anuncios_minijuego", "10");
        }
        // Written unconditionally, so this value is back to 0 at the start of every launch.
        PlayerPrefs.SetInt("control_mensajes_general", 0);
        // Both ad-related values default as strings, "1" and "101".
        if (!PlayerPrefs.HasKey("file_MostrarAdsFinalOpcion")) {
            PlayerPrefs.SetString("file_MostrarAdsFinalOpcion", "1");
        }
        if (!PlayerPrefs.HasKey("file_FrecuenciaMostrarAdsFinalOpcion")) {
            PlayerPrefs.SetString("file_FrecuenciaMostrarAdsFinalOpcion", "101");
        }
        if (!PlayerPrefs.HasKey ("LEVEL")) {
			PlayerPrefs.SetInt ("LEVEL", 0);
		}
		// Nine analyticsOpcion_n int flags, one per option slot, each starting at 0.
		if (!PlayerPrefs.HasKey("analyticsOpcion_1")) {
			PlayerPrefs.SetInt ("analyticsOpcion_1", 0);
		}
		if (!PlayerPrefs.HasKey("analyticsOpcion_2")) {
			PlayerPrefs.SetInt ("analyticsOpcion_2", 0);
		}
		if (!PlayerPrefs.HasKey("analyticsOpcion_3")) {
			PlayerPrefs.SetInt ("analyticsOpcion_3", 0);
		}
		if (!PlayerPrefs.HasKey("analyticsOpcion_4")) {
			PlayerPrefs.SetInt ("analyticsOpcion_4", 0);
		}
		if (!PlayerPrefs.HasKey("analyticsOpcion_5")) {
			PlayerPrefs.SetInt ("analyticsOpcion_5", 0);
		}
		if (!PlayerPrefs.HasKey("analyticsOpcion_6")) {
			PlayerPrefs.SetInt ("analyticsOpcion_6", 0);
		}
		if (!PlayerPrefs.HasKey("analyticsOpcion_7")) {
			PlayerPrefs.SetInt ("analyticsOpcion_7", 0);
		}
		if (!PlayerPrefs.HasKey("analyticsOpcion_8")) {
			PlayerPrefs.SetInt ("analyticsOpcion_8", 0);
		}
		if (!PlayerPrefs.HasKey("analyticsOpcion_9")) {
			PlayerPrefs.SetInt ("analyticsOpcion_9", 0);
		}

        // Default policy address, kept only until a stored or configured value exists.
        if (!PlayerPrefs.HasKey("politicaPrivacidad")) {
            PlayerPrefs.SetString("politicaPrivacidad", "https://docs.google.com/document/d/1vlHGZD_M5-WS2XaB1udIPTI8qZUGAlG3331zcQwg6zE/pub");
        }


		// Only option 1 starts unlocked ("1"). Options 2 to 9 start at "0".
		if (!PlayerPrefs.HasKey("opcionDesbloqueada_1")) {
			PlayerPrefs.SetString ("opcionDesbloqueada_1", "1");
		}
		if (!PlayerPrefs.HasKey("opcionDesbloqueada_2")) {
			PlayerPrefs.SetString ("opcionDesbloqueada_2", "0");
		}
		if (!PlayerPrefs.HasKey("opcionDesbloqueada_3")) {
			PlayerPrefs.SetString ("opcionDesbloqueada_3", "0");
		}
		if (!PlayerPrefs.HasKey("opcionDesbloqueada_4")) {
			PlayerPrefs.SetString ("opcionDesbloqueada_4", "0");
		}
		if (!PlayerPrefs.HasKey("opcionDesbloqueada_5")) {
			PlayerPrefs.SetString ("opcionDesbloqueada_5", "0");
		}
		if (!PlayerPrefs.HasKey("opcionDesbloqueada_6")) {
			PlayerPrefs.SetString ("opcionDesbloqueada_6", "0");
		}
		if (!PlayerPrefs.HasKey("opcionDesbloqueada_7")) {
			PlayerPrefs.SetString ("opcionDesbloqueada_7", "0");
		}
		if (!PlayerPrefs.HasKey("opcionDesbloqueada_8")) {
			PlayerPrefs.SetString ("opcionDesbloqueada_8", "0");
		}
		if (!PlayerPrefs.HasKey("opcionDesbloqueada_9")) {
			PlayerPrefs.SetString ("opcionDesbloqueada_9", "0");
		}

		// Icon URLs: slots 1 to 5 have defaults, while slots 6 to 9 hold the literal string
		// "null", which DescargarSpritesInternet treats as "skip this slot".
		if (!PlayerPrefs.HasKey("file_UrlMiniIconoImagen_1")) {
			PlayerPrefs.SetString ("file_UrlMiniIconoImagen_1", "https://lh3.googleusercontent.com/pgFhQ-AzVVA1G2jpMSJ3VkT2PJXE9QWboj48pQylGQRR1C1QqoUFWcqSYdFsbYWhSg=w100");
		}
		if (!PlayerPrefs.HasKey("file_UrlMiniIconoImagen_2")) {
			PlayerPrefs.SetString ("file_UrlMiniIconoImagen_2", "https://lh3.googleusercontent.com/msMTX2FY4JGTs7E7MwXX7lMQbOgNeV2feQfcd7oyz8tbu_oPsDEwx3k6HphAO_8kszg=w100");
		}
		if (!PlayerPrefs.HasKey("file_UrlMiniIconoImagen_3")) {
			PlayerPrefs.SetString ("file_UrlMiniIconoImagen_3", "https://lh3.googleusercontent.com/r7hW_2jEKo6TLZMtkrdI-8lJrikqcb4hb4jteSZq3lYXGUUp_D1q2iWpMtBmDSh-MMg=w100");
		}
		if (!PlayerPrefs.HasKey("file_UrlMiniIconoImagen_4")) {
			PlayerPrefs.SetString ("file_UrlMiniIconoImagen_4", "https://lh3.googleusercontent.com/KybizRNsIgnRY6z8NR2-2IJD6d0yeOtSh-GnK6i_hz7vTKF0GsNP5EbxfzTpgMbthUQ=w100");
		}
		if (!PlayerPrefs.HasKey("file_UrlMiniIconoImagen_5")) {
			PlayerPrefs.SetString ("file_UrlMiniIconoImagen_5", "https://lh3.googleusercontent.com/pBpG196CEBamA6pFi-Au_UXKVClVGChaR9d0a7F76PQVv1tq3RH_z0gHEkEmO8GwEQ=w100");
		}
		if (!PlayerPrefs.HasKey("file_UrlMiniIconoImagen_6")) {
			PlayerPrefs.SetString ("file_UrlMiniIconoImagen_6", "null");
		}
		if (!PlayerPrefs.HasKey("file_UrlMiniIconoImagen_7")) {
			PlayerPrefs.SetString ("file_UrlMiniIconoImagen_7", "null");
		}
		if (!PlayerPrefs.HasKey("file_UrlMiniIconoImagen_8")) {
			PlayerPrefs.SetString ("file_UrlMiniIconoImagen_8", "null");
		}
		if (!PlayerPrefs.HasKey("file_UrlMiniIconoImagen_9")) {
			PlayerPrefs.SetString ("file_UrlMiniIconoImagen_9", "null");
		}

		// Package identifiers share their numeric suffix with the icon URL keys. As with the URLs,
		// slots 6 to 9 default to the string "null".
		if (!PlayerPrefs.HasKey("file_PNMiniIconoApp_1")) {
			PlayerPrefs.SetString ("file_PNMiniIconoApp_1", "fr.x_studios.x_laser_2");
		}
		if (!PlayerPrefs.HasKey("file_PNMiniIconoApp_2")) {
			PlayerPrefs.SetString ("file_PNMiniIconoApp_2", "fr.x_studios.x_laser");
		}
		if (!PlayerPrefs.HasKey("file_PNMiniIconoApp_3")) {
			PlayerPrefs.SetString ("file_PNMiniIconoApp_3", "fr.xapps.xgames.x2048");
		}
		if (!PlayerPrefs.HasKey("file_PNMiniIconoApp_4")) {
			PlayerPrefs.SetString ("file_PNMiniIconoApp_4", "com.zenveza.tecno_tiles");
		}
		if (!PlayerPrefs.HasKey("file_PNMiniIconoApp_5")) {
			PlayerPrefs.SetString ("file_PNMiniIconoApp_5", "com.zenveza.scary_app");
		}
		if (!PlayerPrefs.HasKey("file_PNMiniIconoApp_6")) {
			PlayerPrefs.SetString ("file_PNMiniIconoApp_6", "null");
		}
		if (!PlayerPrefs.HasKey("file_PNMiniIconoApp_7")) {
			PlayerPrefs.SetString ("file_PNMiniIconoApp_7", "null");
		}
		if (!PlayerPrefs.HasKey("file_PNMiniIconoApp_8")) {
			PlayerPrefs.SetString ("file_PNMiniIconoApp_8", "null");
		}
		if (!PlayerPrefs.HasKey("file_PNMiniIconoApp_9")) {
			PlayerPrefs.SetString ("file_PNMiniIconoApp_9", "null");
		}

		// All nine entries default to the string "null".
		if (!PlayerPrefs.HasKey("PNMiniIconoMonedas_1")) {
			PlayerPrefs.SetString ("PNMiniIconoMonedas_1", "null");
		}
		if (!PlayerPrefs.HasKey("PNMiniIconoMonedas_2")) {
			PlayerPrefs.SetString ("PNMiniIconoMonedas_2", "null");
		}
		if (!PlayerPrefs.HasKey("PNMiniIconoMonedas_3")) {
			PlayerPrefs.SetString ("PNMiniIconoMonedas_3", "null");
		}
		if (!PlayerPrefs.HasKey("PNMiniIconoMonedas_4")) {
			PlayerPrefs.SetString ("PNMiniIconoMonedas_4", "null");
		}
		if (!PlayerPrefs.HasKey("PNMiniIconoMonedas_5")) {
			PlayerPrefs.SetString ("PNMiniIconoMonedas_5", "null");
		}
		if (!PlayerPrefs.HasKey("PNMiniIconoMonedas_6")) {
			PlayerPrefs.SetString ("PNMiniIconoMonedas_6", "null");
		}
		if (!PlayerPrefs.HasKey("PNMiniIconoMonedas_7")) {
			PlayerPrefs.SetString ("PNMiniIconoMonedas_7", "null");
		}
		if (!PlayerPrefs.HasKey("PNMiniIconoMonedas_8")) {
			PlayerPrefs.SetString ("PNMiniIconoMonedas_8", "null");
		}
		if (!PlayerPrefs.HasKey("PNMiniIconoMonedas_9")) {
			PlayerPrefs.SetString ("PNMiniIconoMonedas_9", "null");
		}

		// Coin thresholds per option rise from 0 for option 1 to 5000 for option 9.
		if (!PlayerPrefs.HasKey("file_MonedasRequeridasOpcion_1")) {
			PlayerPrefs.SetString ("file_MonedasRequeridasOpcion_1", "0");
		}
		if (!PlayerPrefs.HasKey("file_MonedasRequeridasOpcion_2")) {
			PlayerPrefs.SetString ("file_MonedasRequeridasOpcion_2", "100");
		}
		if (!PlayerPrefs.HasKey("file_MonedasRequeridasOpcion_3")) {
			PlayerPrefs.SetString ("file_MonedasRequeridasOpcion_3", "350");
		}
		if (!PlayerPrefs.HasKey("file_MonedasRequeridasOpcion_4")) {
			PlayerPrefs.SetString ("file_MonedasRequeridasOpcion_4", "850");
		}
		if (!PlayerPrefs.HasKey("file_MonedasRequeridasOpcion_5")) {
			PlayerPrefs.SetString ("file_MonedasRequeridasOpcion_5", "1500");
		}
		if (!PlayerPrefs.HasKey("file_MonedasRequeridasOpcion_6")) {
			PlayerPrefs.SetString ("file_MonedasRequeridasOpcion_6", "2500");
		}
		if (!PlayerPrefs.HasKey("file_MonedasRequeridasOpcion_7")) {
			PlayerPrefs.SetString ("file_MonedasRequeridasOpcion_7", "3000");
		}
		if (!PlayerPrefs.HasKey("file_MonedasRequeridasOpcion_8")) {
			PlayerPrefs.SetString ("file_MonedasRequeridasOpcion_8", "4000");
		}
		if (!PlayerPrefs.HasKey("file_MonedasRequeridasOpcion_9")) {
			PlayerPrefs.SetString ("file_MonedasRequeridasOpcion_9", "5000");
		}

		// Option 6 is the only one whose level requirement defaults to a nonzero value (100).
		if (!PlayerPrefs.HasKey("file_NivelRequeridoOpcion_1")) {
			PlayerPrefs.SetString ("file_NivelRequeridoOpcion_1", "0");
		}
		if (!PlayerPrefs.HasKey("file_NivelRequeridoOpcion_2")) {
			PlayerPrefs.SetString ("file_NivelRequeridoOpcion_2", "0");
		}
		if (!PlayerPrefs.HasKey("file_NivelRequeridoOpcion_3")) {
			PlayerPrefs.SetString ("file_NivelRequeridoOpcion_3", "0");
		}
		if (!PlayerPrefs.HasKey("file_NivelRequeridoOpcion_4")) {
			PlayerPrefs.SetString ("file_NivelRequeridoOpcion_4", "0");
		}
		if (!PlayerPrefs.HasKey("file_NivelRequeridoOpcion_5")) {
			PlayerPrefs.SetString ("file_NivelRequeridoOpcion_5", "0");
		}
		if (!PlayerPrefs.HasKey("file_NivelRequeridoOpcion_6")) {
			PlayerPrefs.SetString ("file_NivelRequeridoOpcion_6", "100");
		}
		if (!PlayerPrefs.HasKey("file_NivelRequeridoOpcion_7")) {
			PlayerPrefs.SetString ("file_NivelRequeridoOpcion_7", "0");
		}
		if (!PlayerPrefs.HasKey("file_NivelRequeridoOpcion_8")) {
			PlayerPrefs.SetString ("file_NivelRequeridoOpcion_8", "0");
		}
		if (!PlayerPrefs.HasKey("file_NivelRequeridoOpcion_9")) {
			PlayerPrefs.SetString ("file_NivelRequeridoOpcion_9", "0");
		}

		if (!PlayerPrefs.HasKey("file_AppRequeridaOpcion_1")) {
			PlayerPrefs.SetString ("file_AppRequeridaOpcion_1", "null");
		}
		if (!PlayerPrefs.HasKey("file_AppRequeridaOpcion_2")) {
			PlayerPrefs.SetString ("file_AppRequeridaOpcion_2", "null");
		}
		if (!PlayerPrefs.HasKey("file_AppRequeridaOpcion_3")) {
			PlayerPrefs.SetString ("file_AppRequeridaOpcion_3", "null");
		}
		if (!PlayerPrefs.HasKey("file_AppRequeridaOpcion_4")) {
			PlayerPrefs.SetString ("file_AppRequeridaOpcion_4", "null");
		}
		if (!PlayerPrefs.HasKey("file_AppRequeridaOpcion_5")) {
			PlayerPrefs.SetString ("file_AppRequeridaOpcion_5", "null");
		}
		if (!PlayerPrefs.HasKey("file_AppRequeridaOpcion_6")) {
			PlayerPrefs.SetString ("file_AppRequeridaOpcion_6", "null");
		}
		if (!PlayerPrefs.HasKey("file_AppRequeridaOpcion_7")) {
			PlayerPrefs.SetString ("file_AppRequeridaOpcion_7", "null");
		}
		if (!PlayerPrefs.HasKey("file_AppRequeridaOpcion_8")) {
			PlayerPrefs.SetString ("file_AppRequeridaOpcion_8", "null");
		}
		if (!PlayerPrefs.HasKey("file_AppRequeridaOpcion_9")) {
			PlayerPrefs.SetString ("file_AppRequeridaOpcion_9", "null");
		}

		// Requirement type defaults to "1" for every option except option 6, which gets "5".
		// Option 6 is also the option with the nonzero level requirement.
		if (!PlayerPrefs.HasKey("file_TipoRequerimientoOpcion_1")) {
			PlayerPrefs.SetString ("file_TipoRequerimientoOpcion_1", "1");
		}
		if (!PlayerPrefs.HasKey("file_TipoRequerimientoOpcion_2")) {
            PlayerPrefs.SetString ("file_TipoRequerimientoOpcion_2", "1");
		}
		if (!PlayerPrefs.HasKey("file_TipoRequerimientoOpcion_3")) {
            PlayerPrefs.SetString ("file_TipoRequerimientoOpcion_3", "1");
		}
		if (!PlayerPrefs.HasKey("file_TipoRequerimientoOpcion_4")) {
            PlayerPrefs.SetString ("file_TipoRequerimientoOpcion_4", "1");
		}
		if (!PlayerPrefs.HasKey("file_TipoRequerimientoOpcion_5")) {
            PlayerPrefs.SetString ("file_TipoRequerimientoOpcion_5", "1");
		}
		if (!PlayerPrefs.HasKey("file_TipoRequerimientoOpcion_6")) {
            PlayerPrefs.SetString ("file_TipoRequerimientoOpcion_6", "5");
		}
		if (!PlayerPrefs.HasKey("file_TipoRequerimientoOpcion_7")) {
            PlayerPrefs.SetString ("file_TipoRequerimientoOpcion_7", "1");
		}
		if (!PlayerPrefs.HasKey("file_TipoRequerimientoOpcion_8")) {
            PlayerPrefs.SetString ("file_TipoRequerimientoOpcion_8", "1");
		}
		if (!PlayerPrefs.HasKey("file_TipoRequerimientoOpcion_9")) {
            PlayerPrefs.SetString ("file_TipoRequerimientoOpcion_9", "1");
		}

		// These referral and store values are overwritten with built-in strings on every launch,
		// before any download has finished.
		PlayerPrefs.SetString("utmCodigo", "&referrer=utm_source%3DSuperPantallaElectrica%26utm_medium%3DMiniIconos");
		PlayerPrefs.SetString ("utmCodigoObligatorias", "&referrer=utm_source%3DSuperPantallaElectrica%26utm_medium%3DMiniIconosObligados");
		PlayerPrefs.SetString("urlAplicacion", "https://play.google.com/store/apps/details?id=com.zenveza.super_illusions");
        PlayerPrefs.SetString("urlFacebook", "https://play.google.com/store/apps/details?id=com.zenveza.super_illusions");
		PlayerPrefs.SetString("urlDesarrollador", "https://play.google.com/store/apps/developer?id=SAMPLE+STUDIO");

		// Seeds the counter so that the increment below starts from 0. The first launch therefore
		// records session 1.
		if (!PlayerPrefs.HasKey ("SI_numeroSesion")) {
			PlayerPrefs.SetInt ("SI_numeroSesion", 0);
		}
		PlayerPrefs.SetInt("SI_numeroSesion", PlayerPrefs.GetInt("SI_numeroSesion")+1);

        // Para el GoogleAnalytics
        PlayerPrefs.SetInt("nivelActualAA", 0);
		// Per-session analytics counters are reset on each launch.
		PlayerPrefs.SetInt("controlPantallaGA", 0);
        PlayerPrefs.SetInt("partidaSesionAA", 0);
        // fin GoogleAnalytics

        var nombreFichero = "https://config.example/jfiles/superillusions/system.txt?t=" + Random.value;
        // Passed straight to DescargarFichero as its timeout. The query string ends with
        // Random.value, so each request URL differs and a cache cannot answer it with an older
        // copy.
        var timeOut = 6000;
        // Each request gets its own callback list, which holds only this controller.
        List<CGUtilidadesGeneral.ILeeFicheroRemoto> callbackList = new List<CGUtilidadesGeneral.ILeeFicheroRemoto>();
        callbackList.Add(this);
        // Index 1 identifies this source in the logged failure message.
        StartCoroutine(CGUtilidadesGeneral.DescargarFichero(nombreFichero, timeOut, callbackList, 1));

        // A second source for the same configuration, tagged with index 2. Both requests run at
        // the same time, and whichever succeeds first is applied.
        var nombreFichero1 = "https://raw.githubusercontent.com/zenveza/xxx/master/system.txt?t=" + Random.value;
        var timeOut1 = 6000;
        callbackList = new List<CGUtilidadesGeneral.ILeeFicheroRemoto>();
        callbackList.Add(this);
        StartCoroutine(CGUtilidadesGeneral.DescargarFichero(nombreFichero1, timeOut1, callbackList, 2));


    }

    /// <summary>
    /// Decides, under the lock, what to do with each download result. Trace: source 2 fails first
    /// with estado 1, ficheroCargado is -1, so it logs "1:2: text" and stores 1. If source 1 then
    /// succeeds, the configuration is parsed and the scene loads. If source 1 fails instead,
    /// ficheroCargado is already 1, so the scene loads with the stored settings and "2:1: text" is
    /// logged.
    /// </summary>
    public void lecturaTerminada(int estado, string texto, int indiceFichero) {
        lock (lock_) {
            // Once a download has succeeded, any later result is ignored, so the configuration is
            // parsed and scene 1 loaded at most once on the success path.
            if (ficheroCargado == 0)
            {
                return;
            }

            // A state of 0 means success. Setting ficheroCargado first makes a later callback
            // return early.
            if (estado == 0)
            {
                ficheroCargado = 0;
                // Parsing must come before the logging and the sprite download, because both read
                // PlayerPrefs keys that the configuration may overwrite.
                CGUtilidadesGeneral.AnalizarConfigurador(texto);
                // Requires a scene object named GAv4 that carries a GoogleAnalyticsV4 component;
                // otherwise this line fails on a null reference.
                googleAnalytics = GameObject.Find("GAv4").GetComponent<GoogleAnalyticsV4>();
                googleAnalytics.LogEvent("FicheroDescargado", "Servidor_" + PlayerPrefs.GetString("file_Server"), "version_Fichero_" + PlayerPrefs.GetString("file_VFile"), 1);
                // The coroutine runs on this persistent object, so it keeps downloading after
                // LoadScene replaces the current scene.
                StartCoroutine(DescargarSpritesInternet());
                SceneManager.LoadScene(1);
            }
            else 
            { 
                // Reaching here with ficheroCargado not -1 means an earlier request already
                // failed. Both sources are now down, so the game proceeds with stored or default
                // settings.
                if (ficheroCargado != -1)
                {
                    StartCoroutine(DescargarSpritesInternet());
                    SceneManager.LoadScene(1);
                }
                googleAnalytics = GameObject.Find("GAv4").GetComponent<GoogleAnalyticsV4>();
                // The prefix is 1 for the first failure and 2 for the second, followed by the
                // source index and the error text, for example "1:2: timeout".
                googleAnalytics.LogException(((ficheroCargado == -1) ? 1 : 2) + ":" + indiceFichero + ": " + texto, true);
                // Records the failure state, so the next failure is recognised as the second one.
                ficheroCargado = estado;
            }
            // mp_cantidadAnuncios has no default in Awake, so GetInt prints 0 unless the key was
            // written earlier.
            print("Cantidad de anuncios" + PlayerPrefs.GetInt("mp_cantidadAnuncios"));

            Debug.Log("lecturaTerminada: " + estado);
        }
    }

    /// <summary>
    /// Starts the icon requests one at a time. Each yield waits until its request finishes before
    /// the next slot is tried, so slot 1 is requested first and slot 9 last.
    /// </summary>
    IEnumerator DescargarSpritesInternet()
	{
		print ("ruta imagen 1" + PlayerPrefs.GetString ("file_UrlMiniIconoImagen_1"));
		// A value of exactly "null" skips the slot and leaves its wwwImagen entry null. Any other
		// string is used as a URL.
		if (PlayerPrefs.GetString ("file_UrlMiniIconoImagen_1") != "null") {
            wwwImagen[0] = new WWW(PlayerPrefs.GetString ("file_UrlMiniIconoImagen_1"));
			yield return wwwImagen[0];
		}

		if (PlayerPrefs.GetString ("file_UrlMiniIconoImagen_2") != "null") {
			wwwImagen[1] = new WWW(PlayerPrefs.GetString ("file_UrlMiniIconoImagen_2"));
			yield return wwwImagen[1];
		}

		if (PlayerPrefs.GetString ("file_UrlMiniIconoImagen_3") != "null") {
            wwwImagen[2] = new WWW(PlayerPrefs.GetString ("file_UrlMiniIconoImagen_3"));
			yield return wwwImagen[2];
		}

		if (PlayerPrefs.GetString ("file_UrlMiniIconoImagen_4") != "null") {
            wwwImagen[3] = new WWW(PlayerPrefs.GetString ("file_UrlMiniIconoImagen_4"));
			yield return wwwImagen[3];
		}

		if (PlayerPrefs.GetString ("file_UrlMiniIconoImagen_5") != "null") {
            wwwImagen[4] = new WWW(PlayerPrefs.GetString ("file_UrlMiniIconoImagen_5"));
			yield return wwwImagen[4];
		}

		if (PlayerPrefs.GetString ("file_UrlMiniIconoImagen_6") != "null") {
            wwwImagen[5] = new WWW(PlayerPrefs.GetString ("file_UrlMiniIconoImagen_6"));
			yield return wwwImagen[5];
		}

		if (PlayerPrefs.GetString ("file_UrlMiniIconoImagen_7") != "null") {
            wwwImagen[6] = new WWW(PlayerPrefs.GetString ("file_UrlMiniIconoImagen_7"));
			yield return wwwImagen[6];
		}

		if (PlayerPrefs.GetString ("file_UrlMiniIconoImagen_8") != "null") {
            wwwImagen[7] = new WWW(PlayerPrefs.GetString ("file_UrlMiniIconoImagen_8"));
			yield return wwwImagen[7];
		}

		if (PlayerPrefs.GetString ("file_UrlMiniIconoImagen_9") != "null") {
            wwwImagen[8] = new WWW(PlayerPrefs.GetString ("file_UrlMiniIconoImagen_9"));
			yield return wwwImagen[8];
		}
	}

	// Update is called once per frame
	void Update () {

		// Update polls every slot each frame. A slot becomes a sprite only when its request
		// exists, has finished, has no error and has not been converted yet. A failed slot keeps
		// failing this test and is never retried.
		if (!imagenCargada [0] && wwwImagen [0] != null && wwwImagen [0].isDone && wwwImagen [0].error == null) {
            // The sprite covers the whole texture with a centred pivot. For a 100×100 texture, the
            // Rect is (0, 0, 100, 100) and the pivot is (0.5, 0.5).
            wwwSprite [0] = Sprite.Create (wwwImagen [0].texture, new Rect (0, 0, wwwImagen[0].texture.width, wwwImagen[0].texture.height), new Vector2 (0.5f, 0.5f));
			imagenCargada [0] = true;
		}

		if (!imagenCargada [1] && wwwImagen [1] != null && wwwImagen [1].isDone && wwwImagen [1].error == null) {
            wwwSprite [1] = Sprite.Create (wwwImagen [1].texture, new Rect (0, 0, wwwImagen[1].texture.width, wwwImagen[1].texture.height), new Vector2 (0.5f, 0.5f));
			imagenCargada [1] = true;
		}

		if (!imagenCargada [2] && wwwImagen [2] != null && wwwImagen [2].isDone && wwwImagen [2].error == null) {
            wwwSprite [2] = Sprite.Create (wwwImagen [2].texture, new Rect (0, 0, wwwImagen[2].texture.width, wwwImagen[2].texture.height), new Vector2 (0.5f, 0.5f));
			imagenCargada [2] = true;
		}

		if (!imagenCargada [3] && wwwImagen [3] != null && wwwImagen [3].isDone && wwwImagen [3].error == null) {
            wwwSprite [3] = Sprite.Create (wwwImagen [3].texture, new Rect (0, 0, wwwImagen[3].texture.width, wwwImagen[3].texture.height), new Vector2 (0.5f, 0.5f));
			imagenCargada [3] = true;
		}

		if (!imagenCargada [4] && wwwImagen [4] != null && wwwImagen [4].isDone && wwwImagen [4].error == null) {
            wwwSprite [4] = Sprite.Create (wwwImagen [4].texture, new Rect (0, 0, wwwImagen[4].texture.width, wwwImagen[4].texture.height), new Vector2 (0.5f, 0.5f));
			imagenCargada [4] = true;
		}

		if (!imagenCargada [5] && wwwImagen [5] != null && wwwImagen [5].isDone && wwwImagen [5].error == null) {
            wwwSprite [5] = Sprite.Create (wwwImagen [5].texture, new Rect (0, 0, wwwImagen[5].texture.width, wwwImagen[5].texture.height), new Vector2 (0.5f, 0.5f));
			imagenCargada [5] = true;
		}

		if (!imagenCargada [6] && wwwImagen [6] != null && wwwImagen [6].isDone && wwwImagen [6].error == null) {
            wwwSprite [6] = Sprite.Create (wwwImagen [6].texture, new Rect (0, 0, wwwImagen[6].texture.width, wwwImagen[6].texture.height), new Vector2 (0.5f, 0.5f));
			imagenCargada [6] = true;
		}

		if (!imagenCargada [7] && wwwImagen [7] != null && wwwImagen [7].isDone && wwwImagen [7].error == null) {
            wwwSprite [7] = Sprite.Create (wwwImagen [7].texture, new Rect (0, 0, wwwImagen[7].texture.width, wwwImagen[7].texture.height), new Vector2 (0.5f, 0.5f));
			imagenCargada [7] = true;
		}

		// Slot 8 matches file_UrlMiniIconoImagen_9, the last of the nine parallel entries.
		if (!imagenCargada [8] && wwwImagen [8] != null && wwwImagen [8].isDone && wwwImagen [8].error == null) {
            wwwSprite [8] = Sprite.Create (wwwImagen [8].texture, new Rect (0, 0, wwwImagen[8].texture.width, wwwImagen[8].texture.height), new Vector2 (0.5f, 0.5f));
			imagenCargada [8] = true;
		}
	}
}
