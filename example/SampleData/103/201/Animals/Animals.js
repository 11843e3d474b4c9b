{
  "ID": "animals", "WorldId": 201, "Name": "Animals", "FileName": "Animals.js", "ImgPath": "animals.png",
  "PriceOfUnlocking": 0, "CompleteBonus": 10, "PackAmount": 2, "StarAmount": 20, "ChallengeAmount": 5,
  "Theme": "classic",
  "PMPacks": [
    {
      "ID": "farm", "Name": "Farm", "DigitNamePack": "1", "ImgPath": "farm.png", "PriceOfUnlocking": 0, "CompleteBonus": 5,
      "PMChallenges": [
        { "ID": "farm-1", "PriceOfUnlocking": 0, "CompleteBonus": 0, "ChallengeData": { "Key": "deal-101", "Difficulty": 1 } },
        { "ID": "farm-2", "PriceOfUnlocking": 0, "CompleteBonus": 0, "ChallengeData": { "Key": "deal-102", "Difficulty": 2 } },
        { "ID": "farm-3", "PriceOfUnlocking": 0, "CompleteBonus": 0, "ChallengeData": { "Key": "deal-103", "Difficulty": 3 } }
      ]
    },
    {
      "ID": "jungle", "Name": "Jungle", "DigitNamePack": "2", "PriceOfUnlocking": 6, "CompleteBonus": 5,
      "PMChallenges": [
        { "ID": "jungle-1", "PriceOfUnlocking": 0, "CompleteBonus": 0, "ChallengeData": { "Key": "deal-201", "Difficulty": 2 } },
        { "ID": "jungle-2", "PriceOfUnlocking": 0, "CompleteBonus": 0, "ChallengeData": { "Key": "deal-202", "Difficulty": 4 } }
      ]
    }
  ]
}
