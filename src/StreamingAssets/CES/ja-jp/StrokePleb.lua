-- StrokePleb: the everyday customer's taste. Each criterion is a condition over the painting's score that,
-- when it holds, makes the customer dislike the painting and say one of its lines.
function initialize()
  addCriteria("score.originality < 0.2", { "この絵は前にも見たことがある。", "隣の絵の写しではないか？" })
  addCriteria("score.colorComplexity < 0.02", { "少し地味ではないかね？", "もっと色が欲しいね。" })
end

bidDialogue = { "気に入った！この値でどうだい？", "うちの廊下に飾ったら映えるだろう。" }

function onEvaluatePainting(score, res)
  return res
end
