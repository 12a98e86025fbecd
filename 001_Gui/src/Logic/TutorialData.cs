namespace Logic
{
    //очередность предложения туториала
    public class TutorialData : AbstractData
    {
        /// <summary>
        /// Step codes are ordered by when each tutorial step is offered; 0 means the stored
        /// progress belongs to a different account and nothing is shown.
        /// </summary>
        public const int NOT_SHOW_TUTORIAL = 0; //не отображать туториал, данные туториала принадлежат другому аккаунту
        public const int START = 1; //начало игры
        public const int GOT_PRESENT = 2; //получен подарок
        public const int OPEN_PRESENT = 3; //открыт подарок
        public const int WEAPON_ON = 4; //одето оружие
        public const int MAP_ENTER = 5; //осмотр карты
        public const int SEARCH_ENTER = 6; //осмотр поиск боя
        public const int BATTLE_FIRST = 7; //первый бой
        public const int BATTLE_WIN = 8; //победа в первом бою
        public const int TEXTQUEST_TAKE = 9; //взятие первого текстквеста
        public const int TEXTQUEST_FINISH = 10; //выполнение первого текст квеста
        public const int BATTLEQUEST_VIEW = 11; //просмотр боевого поручения
        public const int BATTLEQUEST_TRADE = 12; //подготовка к боевому поручению
        public const int BATTLEQUEST_START = 13; //запуск боевого поручения
        public const int THREE_BATTLES = 14; //после 3-х боев
        public const int SHOP_ENTER = 15; //первый вход в магазин        
        public const int SHOP_BUY = 16; //первая покупка в магазине        
        public const int FREE_ENERGY = 17; //первое бесплатное пополнение энергии
        public const int USE_ENERGY = 18; //первая трата энергии
        public const int LEVELUP = 19; //первое повышение уровня
        public const int QUESTS_REFRESH = 20; //первое обновление квестов
        public const int MASTERS_ENTER = 21; //первый вход в показательные
        public const int TRAIN_VIEW = 22; //просмотр тренировки
        public const int TRAIN_APPLY = 23; //применение тренировки
        public const int GOT_ACCOUNT = 24; //получение клубной карты
        public const int ACCOUNT_APPLY = 25; //применение клубной карты
        public const int FREE_TICKET = 26; //получение пропуска
        public const int REGISTER_TOURNAMENT = 27; //регистрация на турнир
        public const int LAB_ENTER = 28; //вход в лабораторию
        public const int ITEM_UPGRADE = 29; //улучшение уровня предмета
        public const int TAKE_FAST_FIGHT = 30; //регистрация на скоростной бой
        public const int CHARPOINTS_MONEY = 31; //распределение хар-к за монеты        
        public const int ENSURANCE_ENTER = 32; //вход на выносливость         
        public const int MAKE_SPIRIT = 33; //зажигание свечи         
        public const int TAKE_SPIRIT = 34; //взятие буста от души         
        public const int CHARPOINTS_SPIRIT = 35; //повышение харки на вынас         
        public const int BONUS_FIGHT = 36; //выполнение бонусного боя         
        public const int SHAOLIN_ENTER = 37; //вход в Шаолинь         
        public const int RADIO_ON = 38; //включение радио        
        public const int TACTIC_ENTER = 39; //вход в тактику        
        public const int FIRST_PAYMENT = 40; //первый платёж        
        public const int TASK_QUEST_START = 41; //старт задания        
        /// <summary>
        /// 42 marks the end of the tutorial, but later steps use higher codes, so a higher code
        /// does not always mean a later step.
        /// </summary>
        public const int TUTORIAL_FINISH = 42; //завершение туториала        
        public const int VIP_BUY = 43; //покупка статуса в клубе        
        public const int STUDIO_ITEM_ON = 44; //одевание предмета со студии        
        public const int FIRST_SN_AUTH = 45; //первое сетевое подключение        
        public const int START_AND_WATCH = 46; //запуск боя на просмотр        
        public const int END_WATCH = 47; //завершение просмотра        
        public const int SELECT_STYLE = 48; //выбор стиля        
        public const int CREATE_PERSONE = 49; //создание персонажа        
        /// <summary>
        /// Codes 50 to 52 are tap prompts shown while the tutorial is running.
        /// </summary>
        public const int TAP_TO_NEXT = 50; //тап для перехода к следущей стадии        
        public const int TAP_TO_ATTACK = 51; //тап для атаки        
        public const int TAP_TO_COLLECT = 52; //тап для сбора вознаграждения        
        public const int GENETIC_ENTER = 53; //переход в модуль генетики
        public const int GROUP_RATING_ENTER = 54; //переход в модуль рейтинга групп
        public const int AMULETS_OFF = 55; //снять талисманы
        public const int GROUP_ASK_JOIN = 56; //вступление в группу

        public TutorialData()
            : base()
        {
        }
    }
}
