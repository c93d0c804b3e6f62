/*
 * Scrolls the level's ground under a falling player and builds rows of obstacles below the player
 * as they descend. Each frame, Update moves the terrain while the player is sliding. When obstacle
 * creation is on and the player passes lastPosY, Update builds a five-column row further down.
 * CheckDifficulty picks prefabs by the distance score kept in UIManager, which MoveTerrain raises.
 * New objects go into a pool until maxPrefabs is reached, and after that existing objects are
 * moved instead. Start must run before any row is built, and DestroyObstacles empties the pool and
 * zeroes the distance for a new run.
 */
using System.Collections.Generic;
using UnityEngine;

//Controlador das fases e seus obstaculos
public class TerrainController : MonoBehaviour 

{
    #region variaveis

    [Header("Scripts")]
    public PlayerController playerController;
    public GameManager gameManager;
    /// <summary>
    /// Found by the "UI" tag in Start; its distance field is both raised by MoveTerrain and read by
    /// CheckDifficulty to pick a tier.
    /// </summary>
    private UIManager uiManager;
    public RuneController runeController;

    #region Terrain

    //Transform de todas as fases e chão de cada fase


    private Transform terrain;

    /// <summary>
    /// Sprite width of the terrain's first child, read in Start; it is both the spacing between
    /// columns and the starting offset of each row.
    /// </summary>
    private float terrainWidth;

    //Posição do lugar onde o player vai ser revivido no terreno = (0, -6.35 , 0) equivale ao local.
    [Header("Terrain position")]
    private Vector3 respawnPoint = new Vector3(0, -6.35f, 0);

    #endregion Terrain

    #region Obstacles

    [Header("Obstacles")]
    //Vetor das posições dos objetos no mapa
    private float posX;
    private float posY;
    /// <summary>
    /// World y the player must fall below before the next row is built; starting at 0, the first
    /// row appears once the player goes below 0, and each later row moves it down to that row's y.
    /// </summary>
    public float lastPosY;

    public GameObject obstacleParent;

    //Prefabs dos obstaculos divididos por dificuldade
    public List<GameObject> obstacleLevel1;
    public List<GameObject> obstacleLevel2;
    public List<GameObject> obstacleLevel3;
    public List<GameObject> obstacleLevel4;
    /// <summary>
    /// This is the pool of spawned obstacles, oldest first. Relocation moves the object it picks,
    /// searching from index 0, to the end, so the list order follows placement order.
    /// </summary>
    [SerializeField] private List<GameObject> obstaclePrefabsList;

    //Máximo de prefabs que podem existir no mapa
    public int maxPrefabs = 40;

    //Variavel para calcular o quanto o mapa termina abaixo do player
    public float offset = 30f;
    public float sideOffset = 3f;

    //constantes de dificuldade
    public int capLevel1 = 100;
    /// <summary>
    /// Tier bounds compared with the distance truncated to int; each cap, capLevel1 above included,
    /// is inclusive, so a distance of exactly 250 still uses the capLevel1 to capLevel2 mix.
    /// </summary>
    public int capLevel2 = 250;
    public int capLevel3 = 600;
    public int capLevel4 = 1000;
    public int capLevel5 = 1500;

    #endregion Obstacles

    #region Booleans

    /// <summary>
    /// Set per column by CreateObstacle and read only in InstantiateObstacle, so it affects newly
    /// created obstacles but not relocated ones.
    /// </summary>
    [SerializeField] private bool instantiateRune = false;
    /// <summary>
    /// Starts true, so no rows are built until another component, such as the tutorial, sets it to
    /// false.
    /// </summary>
    public bool stopObstacleCreation = true;

    #endregion

    #region Components

    private Transform player;

    #endregion Components
    #endregion variaveis

    /// <summary>
    /// The terrain's child 0 must carry a SpriteRenderer for the width, and the pool list is
    /// replaced by an empty one, discarding anything serialized into it.
    /// </summary>
    private void Start()
    {
        uiManager = GameObject.FindGameObjectWithTag("UI").GetComponent<UIManager>();
        player = playerController.transform;
        terrain = transform;
        terrainWidth = terrain.GetChild(0).GetComponent<SpriteRenderer>().size.x;
        obstaclePrefabsList = new List<GameObject>();
    }
    private void Update()
    {
        if (playerController.isSlidingTime)
            MoveTerrain();

        //Se a criação de obstaculos estiver ativa
        if (!stopObstacleCreation)
        {
            //Verificação do último ponto
            if (playerController.transform.position.y < lastPosY)
                CreateObstacle();
        }
    }

    /// <summary>
    /// Raises the terrain by the player's per-frame speed, clamped to 0 through 30 units so it
    /// never moves down or jumps far in one frame, then wraps it in 16-unit steps so it stays near
    /// the player.
    /// </summary>
    private void MoveTerrain()
    {
        terrain.Translate(0, Mathf.Clamp(playerController.speed * Time.deltaTime, 0, 30), 0);
        // Deeper positions score faster: at player y = -100 this adds 0.25 per frame.
        uiManager.distance += (Mathf.Abs(playerController.gameObject.transform.position.y) / 400f);

        // Pulls the terrain down 16 units once it sits more than 16 above the player; the two
        // checks below do the same sideways.
        if (terrain.position.y - player.position.y > 16)
            terrain.Translate(Vector3.down * 16);

        if (terrain.position.x - player.position.x < -16)
            terrain.Translate(Vector3.right * 16f);

        else if (terrain.position.x - player.position.x > 16)
            terrain.Translate(Vector3.left * 16f);
    }

    /// <summary>
    /// Builds one row of five obstacles centred on the player's x and offset units below them. With
    /// terrainWidth 3 and player x 0, the columns land at -6, -3, 0, 3 and 6.
    /// </summary>
    public void CreateObstacle()
    {
        GameObject obstacleInstantiate = null;

        posX = playerController.transform.position.x - terrainWidth * 2;
        // Anchors the row to the player's current y; the loop's end then moves lastPosY down to
        // the row's own y.
        lastPosY = playerController.transform.position.y;
        posY = lastPosY - offset;

        //Verificação para spawnar uma runa aleatoria no mapa, verificado apenas no meio dos obstaculos

        for (int i = 0; i < 5; i++)
        {
            // Only the three middle columns (i = 1 to 3) may get a rune; the outer two never do.
            if (i == 0 || i == 4)
                instantiateRune = false;

            else
                instantiateRune = true;

            // Below the cap, a fresh prefab is instantiated and added to the pool. At it, an
            // existing object is moved instead of being created.
            if (obstaclePrefabsList.Count < maxPrefabs)
            {
                // With relocate false, the argument is ignored and a new prefab for the current
                // distance is instantiated.
                obstacleInstantiate = CheckDifficulty(obstacleInstantiate, false);

                obstacleInstantiate.transform.SetParent(obstacleParent.transform);
                obstacleInstantiate.transform.position = new Vector3(posX, posY, 0);

                obstaclePrefabsList.Add(obstacleInstantiate);
            }

            //Caso a lista possua todos os seus espaços ocupados ele não vai criar novos objetos e reutilizar os mesmos
            else
            {
                // The pool search starts from the oldest entry; 40 slots hold eight five-object
                // rows, so from the ninth row on every column reuses an object.
                obstacleInstantiate = CheckDifficulty(obstaclePrefabsList[0], true);

                RelocateObstacle(posX, posY, obstacleInstantiate);
            }
            //Movimento da posição para a lateral
            posX += terrainWidth;
        }
        //Muda o ponto para instanciar um novo mapa 
        lastPosY = posY;
    }

    /// <summary>
    /// Maps the truncated distance to a band and either instantiates a random prefab from that
    /// band's levels or walks the pool to choose an existing object. The bands are: level 1 only;
    /// then levels 1 and 2; then 1 to 3; then 2 and 3; then 2, 3 and 4; and past capLevel5, levels
    /// 3 and 4. Unity's integer Random.Range excludes its upper bound, so Random.Range(0, 3) yields
    /// 0, 1 or 2 with equal chance.
    /// </summary>
    private GameObject CheckDifficulty(GameObject obstacle, bool relocate)
    {
        int count = 0;
        // Truncation means 100.9 counts as 100 and still falls in the first band.
        int distance = (int)uiManager.distance;

        if (distance <= capLevel1)
        {
            if (!relocate)
                obstacle = InstantiateObstacle(obstacleLevel1[Random.Range(0, obstacleLevel1.Count)]);

            else
            {
                // Advances a pool index in step with the prefab list: each prefab whose name
                // differs from the candidate makes the pool entry at count the new candidate and
                // bumps count, and a name match resets count and stops. With level-1 prefabs A and
                // B and pool[0] named B: at i = 0 the name mismatches, pool[0] is reloaded and
                // count becomes 1; at i = 1 it matches, so pool[0] is returned.
                for (int i = 0; i < obstacleLevel1.Count; i++)
                {
                    if (obstacle.name != obstacleLevel1[i].name)
                        obstacle = obstaclePrefabsList[count++];

                    else
                    {
                        count = 0;
                        break;
                    }
                }
            }
        }
        else if (distance > capLevel1 && distance <= capLevel2)
        {
            if (!relocate)
            {
                switch (Random.Range(0, 2))
                {
                    case 0:
                        obstacle = InstantiateObstacle(obstacleLevel1[Random.Range(0, obstacleLevel1.Count)]);
                        break;
                    case 1:
                        obstacle = InstantiateObstacle(obstacleLevel2[Random.Range(0, obstacleLevel2.Count)]);
                        break;
                }
            }
            else
            {
                // In multi-level bands these loops run one after another and share count and the
                // candidate, so a loop that ends without a match leaves count advanced and the
                // next loop continues from that pool index.
                for (int i = 0; i < obstacleLevel1.Count; i++)
                {
                    if (obstacle.name != obstacleLevel1[i].name)
                        obstacle = obstaclePrefabsList[count++];

                    else
                    {
                        count = 0;
                        break;
                    }
                }

                for (int i = 0; i < obstacleLevel2.Count; i++)
                {
                    if (obstacle.name != obstacleLevel2[i].name)
                        obstacle = obstaclePrefabsList[count++];
                    else
                    {
                        count = 0;
                        break;
                    }
                }
            }
        }
        else if (distance > capLevel2 && distance <= capLevel3)
        {
            if (!relocate)
            {
                switch (Random.Range(0, 3))
                {
                    case 0:
                        obstacle = InstantiateObstacle(obstacleLevel1[Random.Range(0, obstacleLevel1.Count)]);
                        break;
                    case 1:
                        obstacle = InstantiateObstacle(obstacleLevel2[Random.Range(0, obstacleLevel2.Count)]);
                        break;
                    case 2:
                        obstacle = InstantiateObstacle(obstacleLevel3[Random.Range(0, obstacleLevel3.Count)]);
                        break;
                }
            }
            else
            {
                for (int i = 0; i < obstacleLevel1.Count; i++)
                {
                    if (obstacle.name != obstacleLevel1[i].name)
                        obstacle = obstaclePrefabsList[count++];

                    else
                    {
                        count = 0;
                        break;
                    }
                }

                for (int i = 0; i < obstacleLevel2.Count; i++)
                {
                    if (obstacle.name != obstacleLevel2[i].name)
                        obstacle = obstaclePrefabsList[count++];

                    else
                    {
                        count = 0;
                        break;
                    }
                }

                for (int i = 0; i < obstacleLevel3.Count; i++)
                {
                    if (obstacle.name != obstacleLevel3[i].name)
                        obstacle = obstaclePrefabsList[count++];

                    else
                    {
                        count = 0;
                        break;
                    }
                }
            }
        }
        else if (distance > capLevel3 && distance <= capLevel4)
        {
            if (!relocate)
            {
                switch (Random.Range(0, 2))
                {
                    case 0:
                        obstacle = InstantiateObstacle(obstacleLevel2[Random.Range(0, obstacleLevel2.Count)]);
                        break;
                    case 1:
                        obstacle = InstantiateObstacle(obstacleLevel3[Random.Range(0, obstacleLevel3.Count)]);
                        break;
                }
            }
            else
            {
                for (int i = 0; i < obstacleLevel2.Count; i++)
                {
                    if (obstacle.name != obstacleLevel2[i].name)
                        obstacle = obstaclePrefabsList[count++];

                    else
                    {
                        count = 0;
                        break;
                    }
                }
                for (int i = 0; i < obstacleLevel3.Count; i++)
                {
                    if (obstacle.name != obstacleLevel3[i].name)
                        obstacle = obstaclePrefabsList[count++];

                    else
                    {
                        count = 0;
                        break;
                    }
                }
            }
        }
        else if (distance > capLevel4 && distance <= capLevel5)
        {
            if (!relocate)
            {
                // Three-way split in this band, so level 4 appears a third of the time alongside
                // levels 2 and 3.
                switch (Random.Range(0, 3))
                {
                    case 0:
                        obstacle = InstantiateObstacle(obstacleLevel4[Random.Range(0, obstacleLevel4.Count)]);
                        break;
                    case 1:
                        obstacle = InstantiateObstacle(obstacleLevel2[Random.Range(0, obstacleLevel2.Count)]);
                        break;
                    case 2:
                        obstacle = InstantiateObstacle(obstacleLevel3[Random.Range(0, obstacleLevel3.Count)]);
                        break;
                }
            }
            else
            {
                for (int i = 0; i < obstacleLevel2.Count; i++)
                {
                    if (obstacle.name != obstacleLevel2[i].name)
                        obstacle = obstaclePrefabsList[count++];

                    else
                    {
                        count = 0;
                        break;
                    }
                }
                for (int i = 0; i < obstacleLevel3.Count; i++)
                {
                    if (obstacle.name != obstacleLevel3[i].name)
                        obstacle = obstaclePrefabsList[count++];

                    else
                    {
                        count = 0;
                        break;
                    }
                }
                for (int i = 0; i < obstacleLevel4.Count; i++)
                {
                    if (obstacle.name != obstacleLevel4[i].name)
                        obstacle = obstaclePrefabsList[count++];

                    else
                    {
                        count = 0;
                        break;
                    }
                }
            }
        }
        else
        {
            if (!relocate)
            {
                // Beyond capLevel5, new instances come only from levels 3 and 4.
                switch (Random.Range(0, 2))
                {
                    case 0:
                        obstacle = InstantiateObstacle(obstacleLevel4[Random.Range(0, obstacleLevel4.Count)]);
                        break;
                    case 1:
                        obstacle = InstantiateObstacle(obstacleLevel3[Random.Range(0, obstacleLevel3.Count)]);
                        break;
                }
            }
            else
            {
                for (int i = 0; i < obstacleLevel3.Count; i++)
                {
                    if (obstacle.name != obstacleLevel3[i].name)
                        obstacle = obstaclePrefabsList[count++];

                    else
                    {
                        count = 0;
                        break;
                    }
                }
                for (int i = 0; i < obstacleLevel4.Count; i++)
                {
                    if (obstacle.name != obstacleLevel4[i].name)
                        obstacle = obstaclePrefabsList[count++];

                    else
                    {
                        count = 0;
                        break;
                    }
                }
            }
        }

        return obstacle;
    }

    /// <summary>
    /// Spawns the prefab at this controller's position, which CreateObstacle overwrites right
    /// after, and copies the prefab's name so the instance lacks Unity's "(Clone)" suffix and
    /// matches the names compared in CheckDifficulty.
    /// </summary>
    private GameObject InstantiateObstacle(GameObject obstacle)
    {
        var instantiatedObs = Instantiate(obstacle, transform.position, Quaternion.identity);
        instantiatedObs.name = obstacle.name;

        // Only when the column's flag is set does the rune controller receive the new obstacle's
        // transform.
        if (instantiateRune)
        {
            runeController.SetRuneInObstacleGroup(instantiatedObs.transform);
        }
        return instantiatedObs;
    }

    /// <summary>
    /// The position is set as localPosition, relative to the object's parent, which is
    /// obstacleParent for pooled objects, and the object is activated whatever its prior state.
    /// </summary>
    private void RelocateObstacle(float posX, float posY, GameObject objectPooled)
    {
        //Muda a posição do objeto
        objectPooled.transform.localPosition = new Vector3(posX, posY, 0);
        objectPooled.SetActive(true);
        // Drops the object that was moved, whichever entry it was, and lists it again at the end.
        obstaclePrefabsList.Remove(objectPooled);
        obstaclePrefabsList.Add(objectPooled);

    }

    /// <summary>
    /// Moves only the terrain; obstacles and distance are reset separately by DestroyObstacles.
    /// </summary>
    public void ResetTerrain()
    {
        GetComponent<Transform>().position = respawnPoint;
    }

    /// <summary>
    /// Zeroes the distance so difficulty restarts in the first band, clears the rune flag, destroys
    /// every pooled object and empties the list, so the following rows are instantiated fresh up to
    /// maxPrefabs again.
    /// </summary>
    public void DestroyObstacles()
    {
        uiManager.distance = 0;
        runeController.isAnyRuneInGame = false;

        for (int j = 0; j < obstaclePrefabsList.Count; j++)
        {
            Destroy(obstaclePrefabsList[j]);
        }
        obstaclePrefabsList.Clear();
    }


}
